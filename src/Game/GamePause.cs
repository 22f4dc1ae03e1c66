/*
 * Freezes and resumes play. PauseGame sets Time.timeScale to 0, turns off the player's input and
 * marks paused, and UnpauseGame undoes all three. The first instance becomes the shared one. Both
 * calls need PlayerEntity.inst to be set.
 */
using Game.Player;
using UnityEngine;

namespace Game
{
    /// <summary> Pauses and unpauses the game, e.g. while a tutorial dialogue is open. </summary>
    public class GamePause : MonoBehaviour
    {
        public static GamePause instance;

        public bool paused;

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
        }

        public void PauseGame()
        {
            Time.timeScale = 0;
            PlayerEntity.inst.playerController.DisableInput();
            paused = true;
        }

        public void UnpauseGame()
        {
            Time.timeScale = 1;
            PlayerEntity.inst.playerController.EnableInput();
            paused = false;
        }
    }
}
