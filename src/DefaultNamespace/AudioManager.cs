/*
 * Keeps one AudioManager as the shared instance, and any later copy destroys its own GameObject in
 * Awake. PlaySfx plays a clip through the AudioSource on the same object, overlapping any clip
 * that is already sounding.
 */
using UnityEngine;

namespace DefaultNamespace
{
    /// <summary> This Singleton class plays the game's sound effects. </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        private AudioSource _audioSource;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }

            _audioSource = GetComponent<AudioSource>();
        }

        public void PlaySfx(AudioClip clip)
        {
            _audioSource.PlayOneShot(clip);
        }
    }
}
