/*
 * Adds a timed invincibility window to the player's health, reports health changes through
 * PlayerLifeChanged, ends the level when the player dies, and trades health with any enemy it
 * touches.
 */
using System;
using System.Collections;
using Levels;
using UnityEngine;

namespace Game.Player
{
    public class PlayerHealthSystem : HealthSystem
    {
        public event EventHandler PlayerLifeChanged;

        private void OnPlayerLifeChanged(EventArgs e)
        {
            if (PlayerLifeChanged != null)
            {
                PlayerLifeChanged(this, e);
            }
        }

        /// <summary>
        /// Length in seconds of the window after a hit during which more damage is ignored.
        /// </summary>
        [SerializeField] private float invincibilityTime;
        private bool _isInvincible;
        private bool _firstDamage = true;

        public override void DealDamage(int damage, bool setInvincible = true)
        {
            // Hits during the window are dropped whole, with no event and no damage.
            if (_isInvincible)
            {
                return;
            }

            if (setInvincible)
            {
                Debug.Log("Set invincible");
                StartCoroutine(SetInvincible());
            }

            // The event reports the health after this hit, computed before the base class applies
            // the damage.
            OnPlayerLifeChanged(new HealthEventArgs(currentHealth - damage));
            
            // Passes false because this override has already started its own invincibility window.
            base.DealDamage(damage, false);
        }

        public override void Heal(int healthGain)
        {
            currentHealth += healthGain;
            // Health is capped at the maximum: 2 health plus 5 with a maximum of 3 gives 3.
            currentHealth = Mathf.Min(currentHealth, maxHealth);
            
            OnPlayerLifeChanged(new HealthEventArgs(currentHealth));
        }

        private IEnumerator SetInvincible()
        {
            _isInvincible = true;
            yield return new WaitForSeconds(invincibilityTime);
            _isInvincible = false;
        }

        /// <summary>
        /// Player death ends the level with false instead of running the base death handling.
        /// </summary>
        public override void Die()
        {
            LevelManager.inst.EndLevel(false);
        }
        
        public void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Enemy"))
            {
                GameObject attacker = other.gameObject;
                
                // Read before damaging the enemy, because that damage changes its currentHealth.
                int enemyHealth = attacker.GetComponent<HealthSystem>().currentHealth;
                
                // The enemy takes damage equal to its full current health; then the player takes
                // the same amount, which starts its invincibility window unless one is already
                // running. An enemy with 2 health costs the player 2.
                attacker.GetComponent<HealthSystem>().DealDamage(attacker.GetComponent<HealthSystem>().currentHealth, false);
                
                DealDamage(enemyHealth);
            }
        }
    }
}
