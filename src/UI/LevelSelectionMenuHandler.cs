/*
 * Level selection screen. Choosing a level shows the play button, shows the level's preview if one
 * exists and stores the zero-based index in SettingsManager; LoadLevel then opens scene 1. Going
 * back clears the preview and hides the play button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI
{
    public class LevelSelectionMenuHandler : MonoBehaviour
    {
        [SerializeField] private GameObject mainMenu;
        [SerializeField] private GameObject playButton;
    
        [SerializeField] private Image levelPreview;
        [SerializeField] private List<Sprite> levelPreviewSprites;

        public void MainMenuButton()
        {
            playButton.SetActive(false);
            levelPreview.overrideSprite = null;
            
            MenuHandler.instance.SetScreen("MainMenu");
            gameObject.SetActive(false);
        }

        public void SelectLevel(int levelNumber)
        {
            playButton.SetActive(true);
            
            if (levelNumber >= levelPreviewSprites.Count)
            {
                // The index is zero-based, so index 3 without a sprite logs Level4.
                Debug.LogWarning("No preview image exists for Level" + (levelNumber + 1));
            }
            else
            {
                levelPreview.overrideSprite = levelPreviewSprites[levelNumber];
            }

            SettingsManager.instance.levelIndex = levelNumber;
        }
    
        public void LoadLevel()
        {
            SceneManager.LoadScene(1);
        }
    }
}
