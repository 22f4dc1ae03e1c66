/*
 * Runs the in-level interface: the end screen, scene navigation and tutorial dialogues.
 * LoadEndScreen shows the victory or lose panel once, hiding the next-level button on the last
 * level. The navigation buttons reset time scale and score before loading scene 0 (main menu) or
 * scene 1 (level). Tutorial dialogues pause the game and fill key placeholders from the chosen
 * binding group. On closing, they may open the next dialogue or hand control to StateManager for
 * one transition.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace;
using Game;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI
{
    public class IngameUIHandler : MonoBehaviour
    {
        public static IngameUIHandler inst;

        [Header("Game Ending")]
        public RectTransform endScreen;
        public RectTransform victoryScreen;
        public RectTransform loseScreen;
        public RectTransform nextLevelButton;
        
        public AudioClip victorySound;
    
        public AudioClip loseSound;

        /// <summary>
        /// Set by the first LoadEndScreen call so later calls do nothing; only ReturnToMainMenu
        /// clears it.
        /// </summary>
        private bool _endScreenLoaded;
    
        [Header("Tutorial")]
        public int tutorialLevelIndex;
        
        public RectTransform dialogueHolder;
        public RectTransform tutorialDialogueHolder;
        public List<TextMeshProUGUI> tutorialDialogueTexts;

        private bool hasShownFirstWave3Panel;
        /// <summary>
        /// Index of the dialogue text last opened, where -1 means none yet. Each accepted
        /// OpenTutorialDialogue call raises it by one, so the list needs an entry for every
        /// dialogue shown.
        /// </summary>
        private int activeTutorialText = -1;
        
        private void Awake()
        {
            if (!inst)
            {
                inst = this;
            } else if (inst != this)
            {
                // Destroys only this component, leaving the GameObject in place.
                Destroy(this);
            }
        }

        /// <summary>
        /// Load end screen depending on result state
        /// </summary>
        /// <param name="won"></param>
        public void LoadEndScreen(bool won)
        {
            if (_endScreenLoaded) return;
            _endScreenLoaded = true;

            // Make end screen interactable and enable base of it
            endScreen.gameObject.SetActive(true);
        
            // Show next button if there is a next level
            if (!((SettingsManager.instance ? SettingsManager.instance.levelIndex : LevelManager.inst.currentLevel) <
                  (LevelInfoHolder.instance ? LevelInfoHolder.instance.levels.Count - 1 : LevelManager.inst.levels.Count - 1)))
            {
                // The current index comes from SettingsManager if present, else from LevelManager,
                // and the last index from LevelInfoHolder if present, else from LevelManager's
                // list. E.g. with 3 levels, index 2 is not below 2, so the button is hidden. The
                // button is never switched on here.
                nextLevelButton.gameObject.SetActive(false);
            }

            // Decide which screen to show
            if (won)
            {
                // The sound is optional; the panel is shown either way.
                if (victorySound)
                {
                    AudioManager.instance.PlaySfx(victorySound);
                }
            
                victoryScreen.gameObject.SetActive(true);
            }
            else
            {
                if (loseSound)
                {
                    AudioManager.instance.PlaySfx(loseSound);
                }
            
                loseScreen.gameObject.SetActive(true);
            }
        }

        public void ReturnToMainMenu()
        {
            // Time.timeScale is global and survives scene loads, so each navigation method sets it
            // back to 1 before loading; only this one also clears the end-screen guard.
            _endScreenLoaded = false;

            // Reset timeScale
            Time.timeScale = 1;
        
            // Reset ScoreManager
            ScoreManager.inst.Reset();
        
            // Load main menu
            SceneManager.LoadScene(0);
        }
    
        /// <summary>
        /// Reloads scene 1 without changing the level index.
        /// </summary>
        public void Retry()
        {
            // Reset timeScale
            Time.timeScale = 1;
        
            // Reset ScoreManager
            ScoreManager.inst.Reset();
        
            // Reload level scene
            SceneManager.LoadScene(1);
        }

        /// <summary>
        /// Uses SettingsManager.instance without a check. The score is reset only when leaving the
        /// tutorial level, so it carries over between other levels, and the index is raised before
        /// scene 1 loads.
        /// </summary>
        public void StartNextLevel()
        {
            // If Tutorial will be played again reset ScoreManager
            if (tutorialLevelIndex == SettingsManager.instance.levelIndex)
            {
                ScoreManager.inst.Reset();
            }
        
            // Set settings to next level
            SettingsManager.instance.levelIndex++;
        
            // Reset timeScale
            Time.timeScale = 1;
        
            // Load level scene
            SceneManager.LoadScene(1);
        }

        /// <summary>
        /// Acts only for waves 0, 2, 4 and 6. The wave number does not pick the text; each accepted
        /// call opens the next entry of tutorialDialogueTexts.
        /// </summary>
        public void OpenTutorialDialogue(int currentWave)
        {
            // Only needed wave starts where something happens
            switch (currentWave)
            {
                case 0:
                case 2:
                case 4:
                case 6:
                    GamePause.instance.PauseGame();

                    // Starting from -1, the first call shows entry 0.
                    activeTutorialText += 1;
                    
                    // Replace Keybinds with correct buttons of the settings
                    ReplaceKeybinds();

                    // Enable Dialogue
                    dialogueHolder.gameObject.SetActive(true);
                    tutorialDialogueHolder.gameObject.SetActive(true);
                    tutorialDialogueTexts[activeTutorialText].gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Rewrites the current dialogue text in place, swapping each [key_...] placeholder for the
        /// control name of the binding group. Without SettingsManager the mouse-and-keyboard names
        /// are used, and an unknown group only logs an error and leaves the placeholders. Because
        /// the text itself changes, a second pass finds nothing left to replace.
        /// </summary>
        private void ReplaceKeybinds()
        {
            string bindingGroup = SettingsManager.instance ? SettingsManager.instance.bindingGroup : "wasd_mouse";

            switch (bindingGroup)
            {
                case "wasd_mouse":
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_movement]", "WASD");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_rotation]", "your Mouse");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire0]", "Left Mouse Button");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire1]", "Right Mouse Button");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire2]", "Space");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_pause]", "Esc");
                    break;
            
                case "wasd_arrows":
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_movement]", "WASD");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_rotation]", "Arrow Keys");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire0]", "Space");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire1]", "Left Shift");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire2]", "Left Ctrl");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_pause]", "Esc");
                    break;
            
                case "gamepad":
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_movement]", "Left Stick");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_rotation]", "Right Stick");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire0]", "Right Trigger");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire1]", "Left Trigger");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_fire2]", "Left Shoulder");
                    tutorialDialogueTexts[activeTutorialText].text =
                        tutorialDialogueTexts[activeTutorialText].text.Replace("[key_pause]", "Start");
                    break;
                
                default:
                    Debug.LogError("Keybinding index either wrong or not supported yet!");
                    break;
            }
        }
    
        public void CloseTutorialDialogue()
        {
            // There is nothing to close before the first dialogue opens.
            if (activeTutorialText == -1)
            {
                return;
            }
        
            tutorialDialogueTexts[activeTutorialText].gameObject.SetActive(false);
            tutorialDialogueHolder.gameObject.SetActive(false);
            dialogueHolder.gameObject.SetActive(false);
        
            // The game is unpaused before any chained dialogue opens, and that dialogue pauses it
            // again.
            GamePause.instance.UnpauseGame();

            // Show next part when this part ends
            if (activeTutorialText == 1)
            {
                // Closing entry 1 opens entry 2 at once, and closing entry 3 opens entry 4; the
                // wave numbers 2 and 4 only have to pass the filter.
                OpenTutorialDialogue(2);
            }
            else if (activeTutorialText == 3)
            {
                OpenTutorialDialogue(4);
            }
            else if (activeTutorialText == 4)
            {
                // After entry 4, the state machine plays one transition and then pauses itself
                // again.
                StateManager.inst.Unpause(true);
                StateManager.inst.TriggerTransition();
            }
        }
    }
}
