/*
 * Runs an enemy that guards with a shield in Order and shoots at the player in Chaos.
 * OrderBehavior stops any running fire loop and places a shield in front of the enemy, registered
 * as a level projectile. ChaosBehavior removes that shield and starts an endless loop that fires a
 * bullet at the player's current position after jittered delays. Bullet damage is scaled up with
 * difficulty.
 */
using Game.Abilities;
using Game.Player;
using Levels;
using UnityEngine;
using System.Collections;

namespace Game.Enemies.Types
{
    public class BulletShieldEnemy : EnemyEntity
    {
        [Header("Bullet")]
        [SerializeField] private AbilityUtility.InstantiateSettings bulletInstantiate;
        [SerializeField] private BasicBullet.BulletSettings bulletSettings;
        /// <summary>
        /// Base delay in seconds between shots, varied by plus or minus 10 percent each shot.
        /// </summary>
        [SerializeField] private float bulletTimer = 3f;

        [Header("Shield")]
        [SerializeField] private AbilityUtility.InstantiateSettings shieldInstantiate;
        [SerializeField] private BasicShield.ShieldSettings shieldSettings;
        private GameObject _shield;
        protected override void OrderBehavior()
        {
            // Ends the Chaos fire loop, because ShootBullet never exits on its own.
            StopAllCoroutines();
            Transform enemyTransform = this.transform;
            Vector3 direction = enemyTransform.forward;

            _shield = Instantiate(shieldInstantiate.prefab);
            _shield.transform.parent = LevelManager.inst.projectileHolder;
            _shield.transform.position = enemyTransform.position + direction * shieldInstantiate.distanceToShooter;
            // The shield sits distanceToShooter ahead along the enemy's forward direction and
            // faces that way.
            _shield.transform.rotation = Quaternion.Euler(BasicShield.DirectionToEuler(direction));

            LevelManager.inst.enemyProjectiles.Add(_shield.transform);

            _shield.GetComponent<BasicShield>()
                .SetShield(shieldSettings, transform, gameObject.layer, false);
        }
        
        private IEnumerator ShootBullet()
        {
            while (true)
            {
                // With the default 3 seconds, each delay falls between 2.7 and 3.3 seconds, so
                // several of these enemies do not fire in lockstep.
                float randomAddition = Random.Range(-0.1f * bulletTimer, 0.1f * bulletTimer);
                yield return new WaitForSeconds(bulletTimer + randomAddition);

                Vector3 position = transform.position;
                // The aim is taken when the shot fires, so bullets go toward where the player is
                // at that moment.
                Vector3 direction = (PlayerEntity.inst.transform.position - position).normalized;
                
                // Spawn bullet
                GameObject bullet = Instantiate(bulletInstantiate.prefab);
                bullet.transform.parent = LevelManager.inst.projectileHolder;
                
                bullet.transform.position = position + direction * bulletInstantiate.distanceToShooter;
                bullet.transform.rotation = Quaternion.Euler(BasicBullet.DirectionToEuler(direction));

                LevelManager.inst.enemyProjectiles.Add(bullet.transform);
                
                bullet.GetComponent<BasicBullet>().SetBullet(bulletSettings, hs);
            }
        }

        protected override void ChaosBehavior()
        {
            if (_shield != null)
            {
                Destroy(_shield);
            }
    
            // Keeps running until OrderBehavior calls StopAllCoroutines.
            StartCoroutine(ShootBullet());
        }

        public override void ApplyDifficultyScaling(float statScaling, float speedScaling)
        {
            base.ApplyDifficultyScaling(statScaling, speedScaling);
            // Rounded up, so 2 damage at a scaling of 1.2 becomes 3.
            bulletSettings.damage = Mathf.CeilToInt(bulletSettings.damage * statScaling);
        }
    }
}
