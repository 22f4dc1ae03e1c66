/*
 * Plays a sound effect whenever a collider tagged Parry enters this object's trigger.
 */
using DefaultNamespace;
using Game.Abilities;
using UnityEngine;

namespace Game.Effects
{
    public class ParrySound : MonoBehaviour
    {
        [SerializeField] private AudioClip clip;
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Parry"))
            {
                AudioManager.instance.PlaySfx(clip);
            }
        }
    }
}
