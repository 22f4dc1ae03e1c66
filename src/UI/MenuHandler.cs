/*
 * Singleton that switches menu screens with an animation. SetScreen fires the Animator trigger of
 * the same name, waits a quarter second and activates the matching screen object; Quit uses the
 * same path with "EndGame" to end the application. Screen names must match both the Animator's
 * triggers and the switch cases.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    public class MenuHandler : MonoBehaviour
    {
        private Animator _animator;
        public static MenuHandler instance;
        
        [SerializeField] private GameObject mainMenu;
        [SerializeField] private GameObject levelSelectionMenu;
        [SerializeField] private GameObject settingsMenu;
        [SerializeField] private GameObject credits;
    
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            } else if (instance != this)
            {
                Destroy(gameObject);
            }

            _animator = GetComponent<Animator>();
        }

        public void SetScreen(string screenName)
        {
            StartCoroutine(WaitForAnimation(screenName));
        }

        private IEnumerator WaitForAnimation(string screenName)
        {
            _animator.SetTrigger(screenName);
        
            // WaitForSeconds uses scaled time, so the screen appears only while Time.timeScale is
            // above zero.
            yield return new WaitForSeconds(.25f);

            // An unknown name still fires the trigger but activates nothing.
            switch (screenName)
            {
                case "SettingsMenu":
                    settingsMenu.SetActive(true);
                    yield break;
                
                case "MainMenu":
                    mainMenu.SetActive(true);
                    yield break;
                
                case "Credits":
                    credits.SetActive(true);
                    yield break;
                
                case "LevelSelection":
                    levelSelectionMenu.SetActive(true);
                    yield break;
            
                case "EndGame":
                    Application.Quit();
                    break;
            }
        }

        public void Quit()
        {
            StartCoroutine(WaitForAnimation("EndGame"));
        }
    }
}
