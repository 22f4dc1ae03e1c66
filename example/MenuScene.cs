// The host's menu scene (build index 0), built in code from the game's classes and wired as the scene file would wire it.
using System.Collections.Generic;
using Game;
using Levels;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Host;

namespace Example
{
    public static class MenuScene
    {
        /// <summary>
        /// Button gives every label the inactive colour first, and the colour script gets both
        /// colours.
        /// </summary>
        public static readonly Color ActiveColor = Color.yellow;
        public static readonly Color InactiveColor = Color.white;

        /// <summary>
        /// Passing false to SetParent keeps the new object's local values instead of its world
        /// position. A null parent leaves it at the scene root.
        /// </summary>
        public static GameObject Screen(string name, Transform parent, bool active)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary> A button with its text child and the text colour script, calling onClick when pressed. </summary>
        public static Button Button(string name, Transform parent, UnityAction onClick, bool selectOnEnable = false)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            Button button = go.AddComponent<Button>();
            // Each button gets exactly one click listener, the given action.
            button.onClick.AddListener(onClick);
            GameObject text = new GameObject("Text", typeof(RectTransform));
            text.transform.SetParent(go.transform, false);
            TextMeshProUGUI tmp = text.AddComponent<TextMeshProUGUI>();
            // The label shows the object's name, so button names double as their captions.
            tmp.text = name;
            tmp.color = InactiveColor;
            tmp.fontSize = 20;
            ButtonTextColorChangeScript colors = go.AddComponent<ButtonTextColorChangeScript>();
            Set(colors, "activeColor", ActiveColor);
            Set(colors, "inactiveColor", InactiveColor);
            Set(colors, "selectOnEnable", selectOnEnable);
            return button;
        }

        /// <summary>
        /// Build makes the settings, level and score holders first, then the canvas with four menu
        /// screens, and only the main menu starts active.
        /// </summary>
        public static void Build()
        {
            GameObject settings = new GameObject("SettingsManager");
            SettingsManager settingsManager = settings.AddComponent<SettingsManager>();
            // The LevelInfoHolder gets its own fresh list from LevelData.Build.
            new GameObject("LevelInfoHolder").AddComponent<LevelInfoHolder>().levels = LevelData.Build();
            new GameObject("ScoreManager").AddComponent<ScoreManager>();

            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            GameObject menu = new GameObject("Menu", typeof(RectTransform));
            menu.transform.SetParent(canvas.transform, false);
            menu.AddComponent<Animator>();
            MenuHandler menuHandler = menu.AddComponent<MenuHandler>();

            GameObject main = Screen("MainMenu", menu.transform, true);
            GameObject selection = Screen("LevelSelection", menu.transform, false);
            GameObject settingsMenu = Screen("SettingsMenu", menu.transform, false);
            GameObject credits = Screen("Credits", menu.transform, false);
            Set(menuHandler, "mainMenu", main);
            Set(menuHandler, "levelSelectionMenu", selection);
            Set(menuHandler, "settingsMenu", settingsMenu);
            Set(menuHandler, "credits", credits);

            MainMenuHandler mainHandler = main.AddComponent<MainMenuHandler>();
            Set(mainHandler, "levelSelectionMenu", selection);
            Set(mainHandler, "settingsMenu", settingsMenu);
            Set(mainHandler, "credits", credits);
            Button("LevelSelection", main.transform, mainHandler.LevelSelectionButton, true);
            Button("Settings", main.transform, mainHandler.SettingsButton);
            Button("Credits", main.transform, mainHandler.CreditsButton);
            Button("Quit", main.transform, mainHandler.QuitButton);

            LevelSelectionMenuHandler selectionHandler = selection.AddComponent<LevelSelectionMenuHandler>();
            Image preview = Screen("Preview", selection.transform, true).AddComponent<Image>();
            List<Sprite> previews = new List<Sprite>();
            // If no LevelInfoHolder instance is set, the count falls back to 5, which is the
            // number of levels LevelData.Build returns.
            int levels = LevelInfoHolder.instance ? LevelInfoHolder.instance.levels.Count : 5;
            for (int i = 0; i < levels; i++)
            {
                // Each lambda captures this per-iteration copy. Captured directly, the for
                // variable i would be shared, and every button would select the final value.
                int level = i;
                Button("Level" + (i + 1), selection.transform, () => selectionHandler.SelectLevel(level));
                // Previews are added for every level but the last, so 5 levels give Preview1 to
                // Preview4.
                if (i < levels - 1)
                {
                    previews.Add(new Sprite { name = "Preview" + (i + 1) });
                }
            }

            Button play = Button("Play", selection.transform, selectionHandler.LoadLevel);
            // The Play button starts hidden and is handed to the selection handler below as
            // playButton.
            play.gameObject.SetActive(false);
            Button("Back", selection.transform, selectionHandler.MainMenuButton);
            Set(selectionHandler, "mainMenu", main);
            Set(selectionHandler, "playButton", play.gameObject);
            Set(selectionHandler, "levelPreview", preview);
            Set(selectionHandler, "levelPreviewSprites", previews);

            // A foreach variable is fresh on every iteration, so each lambda keeps its own scheme.
            foreach (string scheme in new[] { "wasd_mouse", "wasd_arrows", "gamepad" })
            {
                Button(scheme, settingsMenu.transform, () => settingsManager.SetBindingGroup(scheme));
            }

            for (int d = 0; d < 5; d++)
            {
                int difficulty = d;
                // The five difficulties 0 to 4 get buttons named after their display strings with
                // the spaces removed.
                Button(LevelManager.DifficultyToString(d).Replace(" ", ""), settingsMenu.transform, () => settingsManager.SetDifficulty(difficulty));
            }

            // Going back both switches the menu to MainMenu and deactivates the settings screen.
            Button("Back", settingsMenu.transform, () =>
            {
                MenuHandler.instance.SetScreen("MainMenu");
                settingsMenu.SetActive(false);
            });

            CreditsMenuHandler creditsHandler = credits.AddComponent<CreditsMenuHandler>();
            // The credits Back button also gets SelectUIOnEnable.
            Button("Back", credits.transform, creditsHandler.BackToMainMenu).gameObject.AddComponent<SelectUIOnEnable>();
        }
    }
}
