/*
 * Holds a shield on the transform it follows, lifted 1.5 units when a bullet-hit callback is
 * attached, and destroys it after its active time or when the followed transform disappears.
 * BasicBullet reports hits through OnHitWithBullet, which forwards to the callback given to
 * SetShield. SetShield must run before Start so the active time is known, and an active time of
 * zero or less keeps the shield until its follower is gone.
 */
using System.Collections;
using UnityEngine;

namespace Game.Abilities
{
    public class FullShield : MonoBehaviour
    {
        [System.Serializable]
        public struct ShieldSettings
        {
            public float radius;
            public float activeTime;
        }
        
        private Transform _followTransform;
        private ShieldSettings _settings;
        public System.Action onHitWithBullet = null;

        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(DestroyShield());
        }

        private void Update()
        {
            if (_followTransform != null)
            {
                var pos = _followTransform.position;
                transform.position = onHitWithBullet == null ? pos : pos + Vector3.up * 1.5f;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private IEnumerator DestroyShield()
        {
            if (_settings.activeTime > 0)
            {
                yield return new WaitForSeconds(_settings.activeTime);
                Destroy(gameObject);
            }
        }
        
        public void SetShield(ShieldSettings settings, Transform followTransform, int layer, System.Action onHitWithBulletCallback = null)
        {
            _settings = settings;
            _followTransform = followTransform;
            gameObject.layer = layer;
            onHitWithBullet = onHitWithBulletCallback;
        }

        public void OnHitWithBullet()
        {
            onHitWithBullet?.Invoke();
        }
    }
}
