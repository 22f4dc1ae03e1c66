/*
 * Main menu buttons: each asks MenuHandler to play the transition to another screen, then hides
 * this menu. Start makes the menu visible and the level selection hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class MainMenuHandler : MonoBehaviour
    {
        [SerializeField] private GameObject levelSelectionMenu;
        [SerializeField] private GameObject settingsMenu;
        [SerializeField] private GameObject credits;

        private void Start()
        {
            // Needed because of MenuHandler's .SetActive()
            gameObject.SetActive(true);
            
            levelSelectionMenu.SetActive(false);
        }

        public void LevelSelectionButton()
        {
            MenuHandler.instance.SetScreen("LevelSelection");
            gameObject.SetActive(false);
        }

        public void SettingsButton()
        {
            MenuHandler.instance.SetScreen("SettingsMenu");
            gameObject.SetActive(false);
        }
        
        public void CreditsButton()
        {
            MenuHandler.instance.SetScreen("Credits");
            gameObject.SetActive(false);
        }

        public void QuitButton()
        {
            // Quitting goes through MenuHandler so its exit animation runs before the application
            // quits.
            MenuHandler.instance.Quit();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides this menu, waits one second of scaled time and then shows the settings menu.
        /// </summary>
        private IEnumerator WaitForAnimation()
        {
            gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
            settingsMenu.SetActive(true);
        }
    }
}
