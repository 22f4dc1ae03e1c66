/*
 * Expands a capsule trigger from nothing to the given scale over the given duration, damaging each
 * Enemy-tagged collider it reaches and playing any attached particle or visual effect. A second
 * Trigger while one is running is ignored. With destroyOnFinish off, the collider shrinks back to
 * zero and the shockwave can be triggered again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.VFX;

namespace Game.Abilities
{
    public class Shockwave : MonoBehaviour
    {
        public float scale;
        public float duration;
        public int damage;
        public ParticleSystem ps;
        public VisualEffect vfx;
        public bool destroyOnFinish = true;
        private bool triggered = false;

        public void Trigger(float scale, float duration, int damage)
        {
            this.scale = scale;
            this.duration = duration;
            this.damage = damage;

            if (ps != null)
            {
                var main = ps.main;
                main.startSize = scale;
                main.startLifetime = duration;
                main.duration = duration;
            }

            Trigger();
        }

        public void Trigger()
        {
            if (!triggered)
            {
                triggered = true;
                
                if (ps != null)
                {
                    ps.Play();
                }
                
                if (vfx != null)
                {
                    vfx.Play();
                }

                StartCoroutine(Step());
            }
        }
        
        private IEnumerator Step()
        {
            float timer = 0;
            while (timer <= duration)
            {
                timer += Time.deltaTime;
                // The radius is half the scale, so the diameter reaches the scale: scale 10 and
                // duration 1 give radius 2.5 at 0.5 s, and the last frame can overshoot slightly.
                GetComponent<CapsuleCollider>().radius = (scale * (timer / duration)) / 2;
                yield return null;
            }

            if (destroyOnFinish)
            {
                Destroy(gameObject);
            }
            else
            {
                GetComponent<CapsuleCollider>().radius = 0;
                triggered = false;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Enemy"))
            {
                // Expects every Enemy-tagged collider to carry a HealthSystem.
                other.GetComponent<HealthSystem>().DealDamage(damage);
            }
        }
    }
}
