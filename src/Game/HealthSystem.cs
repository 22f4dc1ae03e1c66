using System;
using Game.Enemies.Types;
using Levels;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Holds the health of an entity. Reaching 0 health lets the entity die.<br></br>
    /// A disabled HealthSystem takes no damage.
    /// </summary>
    public class HealthSystem : MonoBehaviour
    {
        public int maxHealth;
        public int currentHealth;

        /// <summary> Called when the entity dies. </summary>
        public Action onDeathEvent;

        /// <summary> Called when the entity takes damage, with (maxHealth, currentHealth). </summary>
        public Action<int, int> onTakeDamage;

        // Fractions of damage (e.g. from lasers) that have not yet added up to a whole point
        private float _damageAccumulator;

        protected virtual void Awake()
        {
            currentHealth = maxHealth;
        }

        public virtual void DealDamage(int damage, bool setInvincible = true)
        {
            if (!enabled)
            {
                return;
            }

            bool wasAlive = currentHealth > 0;

            // Enemies of the level count towards its progression
            if (wasAlive && LevelManager.inst && GetComponent<EnemyEntity>() is EnemyEntity enemy && !enemy.isAdd)
            {
                LevelManager.inst.remainingEnemyHP -= Mathf.Min(damage, currentHealth);
                if (damage >= currentHealth)
                {
                    LevelManager.inst.killCount++;
                }
            }

            currentHealth -= damage;
            onTakeDamage?.Invoke(maxHealth, currentHealth);

            if (wasAlive && currentHealth <= 0)
            {
                Die();
            }
        }

        /// <summary> Deals damage that may be a fraction of a point, e.g. damage per second * frame time of a laser.
        /// The fractions are kept until they add up to whole points. </summary>
        public void DealDamage(float damage)
        {
            _damageAccumulator += damage;

            int wholeDamage = Mathf.FloorToInt(_damageAccumulator);

            if (wholeDamage > 0)
            {
                _damageAccumulator -= wholeDamage;
                DealDamage(wholeDamage);
            }
        }

        public virtual void Heal(int healthGain)
        {
            currentHealth = Mathf.Min(currentHealth + healthGain, maxHealth);
        }

        public virtual void Die()
        {
            onDeathEvent?.Invoke();
        }
    }
}
