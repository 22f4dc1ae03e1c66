/*
 * Plays an expanding explosion: the particle effect is sized from the settings, the object's scale
 * grows to the radius and shrinks back, and each HealthSystem whose collider enters the trigger
 * takes the damage once per entry. SetExplosion must run before Start, because Start sizes
 * everything from the stored settings. The hit layer it assigns decides what the trigger touches,
 * and the object is destroyed after the set duration.
 */
using System.Collections;
using DefaultNamespace;
using Game.Util.Colors;
using UnityEngine;
using UnityEngine.VFX;

namespace Game.Abilities
{
    public class Explosion : MonoBehaviour
    {
        [System.Serializable]
        public struct ExplosionSettings
        {
            public float duration;
            public float radius;
            public int damage;
            public AbilityUtility.HitLayer hitLayer;
        }
        
        private ExplosionSettings _settings;
        private HealthSystem _shooter;
        [SerializeField] private AudioClip explosionSound;
        [SerializeField] private ParticleSystem explosionEffect;
        
        void Start()
        {
            StartCoroutine(SetDuration());
            var main = explosionEffect.main;
            // A radius of 6 gives particles of size 9 emitted from a shape of radius 2.
            main.startSize = _settings.radius * 1.5f;
            main.duration = main.startLifetimeMultiplier = _settings.duration;
            var shape = explosionEffect.shape;
            shape.radius = _settings.radius/3;
            explosionEffect.Play();
            AudioManager.instance.PlaySfx(explosionSound);
            StartCoroutine(StartExplosionFeedback());
        }

        IEnumerator SetDuration()
        {
            yield return new WaitForSeconds(_settings.duration);
            Destroy(gameObject);
        }

        IEnumerator StartExplosionFeedback()
        {
            var progress = 0f;
            // Grows for a quarter of the duration, holds for a quarter, then shrinks over the
            // remaining half: a 2 second explosion grows for 0.5 s, holds 0.5 s and shrinks for 1
            // s, ending as SetDuration destroys it.
            float durationFraction = _settings.duration/4;
            while (progress < durationFraction)
            {
                progress += Time.deltaTime;
                gameObject.transform.localScale = _settings.radius * (progress / durationFraction) * Vector3.one;
                yield return null;
            }
            
            yield return new WaitForSeconds(durationFraction);

            durationFraction *= 2f;
            
            progress = durationFraction;
            while (progress > 0)
            {
                progress -= Time.deltaTime;
                gameObject.transform.localScale = _settings.radius * (progress / durationFraction) * Vector3.one;

                yield return null;
            }
        }

        public void SetExplosion(ExplosionSettings settings, HealthSystem shooter)
        {
            _shooter = shooter;
            _settings = settings;
            gameObject.layer = (int)settings.hitLayer;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<HealthSystem>() is HealthSystem h)
            {
                h.DealDamage(_settings.damage);
            }
        }
    }
}
