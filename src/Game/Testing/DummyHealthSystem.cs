/*
 * A killed test dummy plays its death effect and refills to full health instead of being removed.
 */
using Game.Abilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;

namespace Game.Testing
{
    public class DummyHealthSystem : HealthSystem
    {
        public VisualEffect deathFX;
        public override void Die()
        {
            Debug.Log("Dummy killed! Respawning...");
            deathFX.Play();
            currentHealth = maxHealth;
        }
    }
}
