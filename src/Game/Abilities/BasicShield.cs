/*
 * Keeps a shield a fixed distance in front of the transform it follows, turns it in steps on a
 * timer, and destroys it after its active time or once the followed transform is gone. SetShield
 * must run before Start, since both coroutines read the settings when they begin. A timer or
 * active time of zero or less turns off the stepping or the expiry.
 */
using System.Collections;
using Game.Player;
using Levels;
using UnityEngine;

namespace Game.Abilities
{
    public class BasicShield : MonoBehaviour
    {
        [System.Serializable]
        public struct ShieldSettings
        {
            public float rotationDegree;
            public float rotationTimer;
            public float distance;
            public float activeTime;
        }
        
        private Transform _followTransform;
        private ShieldSettings _settings;
        private bool _isPlayer;

        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(RotateShield());
            StartCoroutine(DestroyShield());
        }

        private void Update()
        {
            if (_followTransform != null)
            {
                // The offset uses the shield's own forward, so the stepped rotation swings it
                // around the follower; for the player the rotation is rewritten every frame from
                // the follower's facing.
                transform.position = _followTransform.position + transform.forward * _settings.distance;
                
                if (_isPlayer)
                {
                    transform.rotation = Quaternion.Euler(DirectionToEuler(_followTransform.forward));
                }
            }
            else
            {
                _Destroy();
            }
        }

        private IEnumerator RotateShield()
        {
            while (_settings.rotationTimer > 0)
            {
                yield return new WaitForSeconds(_settings.rotationTimer);
                transform.rotation*=Quaternion.Euler(0, _settings.rotationDegree, 0);
            }
        }
        
        private IEnumerator DestroyShield()
        {
            if (_settings.activeTime > 0)
            {
                yield return new WaitForSeconds(_settings.activeTime);
                _Destroy();
            }
        }
        
        private void _Destroy()
        {
            if (LevelManager.inst.enemyProjectiles.Contains(transform)) LevelManager.inst.enemyProjectiles.Remove(transform);
            Destroy(gameObject);
        }
        
        public void SetShield(ShieldSettings settings, Transform followTransform, int layer, bool isPlayer = false)
        {
            _settings = settings;
            _isPlayer = isPlayer;
            _followTransform = followTransform;
            // Only the first child gets the collision layer, so that child is what other colliders
            // react to.
            transform.GetChild(0).gameObject.layer = layer;
        }

        /// <summary>
        /// Yaw is the angle from +Z, positive when x &gt; 0: (1,0,0) gives (0,90,0) and (-1,0,0)
        /// gives (0,-90,0).
        /// </summary>
        public static Vector3 DirectionToEuler(Vector3 direction)
        {
            return new Vector3(0, Vector3.Angle(new Vector3(0, 0 , 1), direction) * (direction.x > 0 ? 1 : -1), 0);
        }
    }
}
