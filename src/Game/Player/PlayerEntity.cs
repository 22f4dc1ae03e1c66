/*
 * Keeps the player singleton: caches the player's controller, health and pick-up components and
 * marks its material as the player's. It also resets position, health, pick-ups and spawned
 * abilities for a new run, and toggles the collider.
 */
using UnityEngine;

namespace Game.Player
{
    public class PlayerEntity : ActiveEntity
    {
        /// <summary>
        /// Set by the first PlayerEntity to wake; other scripts reach the player's components
        /// through it.
        /// </summary>
        public static PlayerEntity inst;

        [HideInInspector] public PlayerController playerController;
        [HideInInspector] public PlayerHealthSystem healthSystem;
        [HideInInspector] public PickUpController pickUpController;

        protected void Awake()
        {
            // A second PlayerEntity destroys its own GameObject so only one player stays.
            if (inst == null)
            {
                inst = this;
            } else if (inst != this)
            {
                Destroy(gameObject);
            }

            playerController = GetComponent<PlayerController>();
            healthSystem = GetComponent<PlayerHealthSystem>();
            pickUpController = GetComponent<PickUpController>();

            // Sets the shader's "IsPlayerEntity" property to 1 on this player's material instance.
            gameObject.GetComponent<Renderer>().material.SetFloat("IsPlayerEntity", 1f);
            
            AssociatedScore = 0;
        }

        public void ResetAll()
        {
            // Back to half a unit above the origin at full health; PlayerController.ResetAll
            // destroys the bullets, shields and explosions the player spawned.
            transform.position = Vector3.up * 0.5f;
            healthSystem.currentHealth = healthSystem.maxHealth;
            
            pickUpController.ResetAll();
            playerController.ResetAll();
        }

        /// <summary>
        /// Enables the player's collider, so trigger contacts with enemies resume.
        /// </summary>
        public void EnableCollisions()
        {
            GetComponent<Collider>().enabled = true;
        }

        public void DisableCollisions()
        {
            GetComponent<Collider>().enabled = false;
        }
    }
}
