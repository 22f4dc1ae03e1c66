/*
 * Moves a projectile along its local up axis, tints it from the color manager and plays a sound
 * when it spawns, then removes it when it leaves the bounds or touches something. SetBullet has to
 * run before Start, because Start reads the speed from the stored settings. The hit layer set
 * there also becomes the physics layer that decides what the bullet collides with. Every removal
 * goes through _Destroy, so the level's enemy projectile list keeps no destroyed transform.
 */
using DefaultNamespace;
using Game.Player;
using Game.Util.Colors;
using Levels;
using UnityEngine;

namespace Game.Abilities
{
    public class BasicBullet : MonoBehaviour
    {
        [System.Serializable]
        public struct BulletSettings
        {
            public float speed;
            public int damage;
            public AbilityUtility.HitLayer hitLayer;
        }

        private BulletSettings _settings;
        private Rigidbody _rb;
        private HealthSystem _shooter;

        public HealthSystem Shooter => _shooter;
        [SerializeField] private AudioClip clip;
        
        void Start()
        {
            _rb = GetComponent<Rigidbody>();
            _rb.velocity = (transform.up * _settings.speed);
            
            AudioManager.instance.PlaySfx(clip);
            
            ColorManager cm = ColorManager.inst;
            if (cm)
            {
                Color c = cm.GetOffensiveColor();
                GetComponent<Renderer>().material.color = c;
                GetComponent<Renderer>().material.SetColor("_EmissionColor", c);
            }
        }
        
        private void OnTriggerExit(Collider other)
        {
            if(other.CompareTag("Bounds")) _Destroy();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Shield"))
            {
                // A shield hit reflects the damage onto whoever fired the bullet; a bullet without
                // a recorded shooter is just removed.
                if(_shooter != null) _shooter.DealDamage(_settings.damage);
                _Destroy();
            }
            else if (other.CompareTag("SpecialShield"))
            {
                other.GetComponent<FullShield>().OnHitWithBullet();
                _Destroy();
            }
            else if (other.CompareTag("ClearProjectiles") || (other.CompareTag("ClearProjectiles (Enemy)") && _settings.hitLayer == AbilityUtility.HitLayer.PlayerBlocked) ||
                     (other.CompareTag("ClearProjectiles (Player)") && _settings.hitLayer == AbilityUtility.HitLayer.EnemyBlocked))
            {
                // Reached for the generic clear zone, or for a side-specific one whose side
                // matches this bullet's hit layer; a mismatched side matches no branch and the
                // bullet passes through.
                _Destroy();
            }
            else if (!other.CompareTag("DeathZone") && !other.CompareTag("Bounds") && !other.CompareTag("ClearProjectiles (Enemy)") && !other.CompareTag("ClearProjectiles (Player)"))
            {
                // Anything else takes the damage if it has a HealthSystem, and the bullet is
                // removed either way.
                other.GetComponent<HealthSystem>()?.DealDamage(_settings.damage);
                _Destroy();
            }
        }

        public void _Destroy()
        {
            if (LevelManager.inst.enemyProjectiles.Contains(transform)) LevelManager.inst.enemyProjectiles.Remove(transform);
            Destroy(gameObject);
        }

        public void SetBullet(BulletSettings settings, HealthSystem shooter)
        {
            _settings = settings;
            _shooter = shooter;
            gameObject.layer = (int)settings.hitLayer;
        }

        /// <summary>
        /// Tips the bullet 90 degrees on x and puts the signed angle from +Z on z: (1,0,0) gives
        /// (90,0,-90), (0,0,1) gives (90,0,0).
        /// </summary>
        public static Vector3 DirectionToEuler(Vector3 direction)
        {
            return new Vector3(90, 0, Vector3.Angle(new Vector3(0, 0 , 1), direction) * (direction.x > 0 ? -1 : 1));
        }
    }
}
