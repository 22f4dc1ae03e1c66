/*
 * Back button of the credits screen: asks MenuHandler to show the main menu, then hides this
 * screen.
 */
using UnityEngine;

namespace UI
{
    public class CreditsMenuHandler : MonoBehaviour
    {
        public void BackToMainMenu()
        {
            MenuHandler.instance.SetScreen("MainMenu");
            gameObject.SetActive(false);
        }
    }
}
