/*
 * Drives the main menu through script lines and checks which screens are active, what level
 * selection stores, and how menu choices carry into a started level. Each test starts with
 * Host.Start, then either invokes a button directly or feeds lines such as "click Back" or "wait
 * 0.1" to Session.Execute through Play. Shown, Text and Dialogue then read the resulting scene.
 * Engine.Run is called directly where a test must look partway through the menu transition.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Game;
using Game.Enemies.Types;
using Game.Player;
using Levels;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Runs each line in order, and an exception from any line ends the test at that line.
        /// </summary>
        private static void Play(params string[] lines)
        {
            Array.ForEach(lines, Session.Execute);
        }

        private static bool Shown(string screen)
        {
            // Transform.Find with a plain name searches only direct children of the menu handler,
            // and activeSelf reports the child's own flag regardless of its parents.
            return MenuHandler.instance.transform.Find(screen).gameObject.activeSelf;
        }

        private static TextMeshProUGUI Text(string button)
        {
            // GameObject.Find returns only active objects, so the button must be on a shown
            // screen. The label is the first TextMeshProUGUI on the button or its children.
            return GameObject.Find(button).GetComponentInChildren<TextMeshProUGUI>();
        }

        private static string Dialogue()
        {
            // First throws when no TutorialText label exists, so this also checks that the level's
            // dialogue was created.
            return UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().First(t => t.name == "TutorialText").text;
        }

        [Fact]
        public void MenuButtonsOpenTheirScreenAfterTheAnimationAndQuitEndsTheGame()
        {
            Host.Start();
            GameObject.Find("Settings").GetComponent<Button>().onClick.Invoke();
            Engine.Run(0.2f);
            Assert.Equal("SettingsMenu", MenuHandler.instance.GetComponent<Animator>().lastTrigger);
            // At 0.2 s the SettingsMenu trigger has fired but the switch is midway, with neither
            // screen shown. By 0.3 s in total the settings screen is up.
            Assert.False(Shown("MainMenu") || Shown("SettingsMenu"));
            Engine.Run(0.1f);
            Assert.True(Shown("SettingsMenu"));

            Play("click Back", "click Credits");
            Assert.True(Shown("Credits") && !Shown("MainMenu"));
            Play("click Back", "click LevelSelection");
            Assert.True(Shown("LevelSelection") && !Shown("MainMenu"));
            Play("click Back");
            Assert.True(Shown("MainMenu") && !Shown("LevelSelection"));
            // Checked before Quit so that the later true value can only come from that click.
            Assert.False(Application.isQuitting);
            Play("click Quit");
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void ChoosingALevelShowsItsPreviewAndPlayStartsIt()
        {
            Host.Start();
            Play("click LevelSelection", "click Level2");
            Image preview = GameObject.Find("Preview").GetComponent<Image>();
            Assert.Equal("Preview2", preview.overrideSprite.name);
            // The index is zero-based, so the Level2 button stores 1.
            Assert.Equal(1, SettingsManager.instance.levelIndex);
            Play("click Back");
            // Leaving the screen clears the preview, and the Play button can no longer be found.
            Assert.Null(preview.overrideSprite);
            Assert.Null(GameObject.Find("Play"));

            Play("click LevelSelection", "click Level3", "click Play", "wait 0.1");
            // Level3 loads build index 1 and sets currentLevel to 2, the same zero-based numbering
            // as levelIndex.
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(2, LevelManager.inst.currentLevel);
        }

        [Fact]
        public void SelectLevelPastTheLastPreviewWarnsAndKeepsTheSprite()
        {
            Host.Start();
            Play("click LevelSelection", "click Level2");
            // Console output is captured only around the Level5 click and restored before the
            // assertions run.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            Play("click Level5");
            Console.SetOut(console);
            Assert.Contains("Warning: No preview image exists for Level5", log.ToString());
            // With no preview for Level5, the Preview2 sprite stays, yet the index still moves to
            // 4 and Play remains available.
            Assert.Equal("Preview2", GameObject.Find("Preview").GetComponent<Image>().overrideSprite.name);
            Assert.Equal(4, SettingsManager.instance.levelIndex);
            Assert.NotNull(GameObject.Find("Play"));
        }

        [Fact]
        public void SettingsReachThePlayerTheTutorialAndTheEnemies()
        {
            Host.Start();
            // Hard is chosen before the level loads, so the enemies spawned below carry Hard's
            // multipliers.
            Play("click Settings", "click gamepad", "click Hard", "click Back", "click LevelSelection", "click Level1", "click Play", "wait 0.1");
            // SetDifficulty is static, so it is set back to 1 after the level has already spawned
            // with Hard, and later tests do not inherit Hard.
            LevelManager.SetDifficulty(1);
            Assert.StartsWith("Move with Left Stick and aim with Right Stick", Dialogue());
            EnemyEntity runner = Prefabs.runner.GetComponent<EnemyEntity>();
            EnemyEntity spawned = LevelManager.inst.enemyInstances[0];
            // Hard doubles health and scales speed by 1.25, matching index 3 in RulesTests. For
            // example, a runner prefab with 4 max health spawns with 8.
            Assert.Equal(runner.GetComponent<HealthSystem>().maxHealth * 2, spawned.GetComponent<HealthSystem>().maxHealth);
            Assert.Equal(runner.parameters.speed * 1.25f, spawned.parameters.speed);
            Play("click CloseDialogue", "aim 1 0", "wait 0.1");
            Transform player = PlayerEntity.inst.transform;
            // Gamepad mode hides the cursor, and stick input "aim 1 0" turns the player to face +x
            // within 0.01.
            Assert.False(Cursor.visible);
            Assert.True(Vector3.Distance(Vector3.right, player.forward) < 0.01f);

            // A fresh Host.Start comes back in mouse mode, as the keyboard-and-mouse dialogue text
            // shows.
            Host.Start();
            Play("click LevelSelection", "click Level1", "click Play", "wait 0.1");
            Assert.StartsWith("Move with WASD and aim with your Mouse", Dialogue());
            Play("click CloseDialogue");
            player = PlayerEntity.inst.transform;
            Assert.NotNull(Cursor.current);
            Vector3 screen = Camera.main.WorldToScreenPoint(player.position);
            // In mouse mode, aim takes screen coordinates, so a point 50 pixels left of the player
            // turns it to face -x. Invariant formatting keeps '.' as the decimal separator in any
            // culture.
            Play(FormattableString.Invariant($"aim {screen.x - 50} {screen.y}"), "wait 0.1");
            Assert.True(Vector3.Distance(Vector3.left, player.forward) < 0.01f);
        }

        [Fact]
        public void SelectedButtonsAreHighlighted()
        {
            Host.Start();
            // Nothing is selected until the first step runs, and after it LevelSelection has
            // focus.
            Assert.Null(EventSystem.currentSelectedGameObject);
            Engine.Step();
            Assert.Equal("LevelSelection", EventSystem.currentSelectedGameObject.name);
            // The focused label uses ActiveColor at size 25, and the others use InactiveColor at
            // 20.
            Assert.Equal((MenuScene.ActiveColor, 25f), (Text("LevelSelection").color, Text("LevelSelection").fontSize));

            Play("point Settings");
            TextMeshProUGUI settings = Text("Settings");
            Assert.Equal((MenuScene.ActiveColor, 25f), (settings.color, settings.fontSize));
            Assert.Equal((MenuScene.InactiveColor, 20f), (Text("LevelSelection").color, Text("LevelSelection").fontSize));
            Play("click Settings");
            // Once the Settings screen opens, the Settings label returns to the inactive style.
            Assert.Equal((MenuScene.InactiveColor, 20f), (settings.color, settings.fontSize));

            Play("click Back", "click Credits");
            // Opening Credits moves focus to its Back button.
            Assert.Equal("Back", EventSystem.currentSelectedGameObject.name);
            Assert.Equal((MenuScene.ActiveColor, 25f), (Text("Back").color, Text("Back").fontSize));
        }
    }
}
