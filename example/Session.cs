// The console that plays the game from typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using Game;
using Game.Player;
using Levels;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Help text, printed at start-up and after every unrecognised command; it lists each form that
    /// Execute accepts.
    /// </summary>
    public static class Session
    {
        public const string Help = "commands: click NAME | point NAME | press ACTION | release ACTION | move X Y | aim X Y | wait SECONDS | status";

        public static void Main()
        {
            Host.Start();
            Console.WriteLine(Help);
            string line;
            // The loop checks Application.isQuitting before each read, and ReadLine returns null
            // at the end of input, so either one ends the session before another command runs.
            while (!Application.isQuitting && (line = Console.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        /// <summary> Runs one command; a mistyped one prints what is wrong and changes nothing. </summary>
        public static void Execute(string line)
        {
            // Only spaces separate words, and runs of spaces are dropped, so "click   Play" gives
            // two words; a blank line gives none and is ignored.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            string arg = words.Length > 1 ? words[1] : null;
            // Each case's when clause checks the word count or parses the values. A command that
            // fails its clause falls through to default, so "click" alone or "wait -1" prints the
            // unknown-command message.
            switch (words[0])
            {
                case "click" when words.Length == 2:
                    Click(arg);
                    break;
                case "point" when words.Length == 2:
                    // Sends a pointer-enter to every handler component on the button. Unlike click
                    // it does not step the engine, so its effect shows only after the next frame
                    // that runs.
                    WithButton(arg, b => Array.ForEach(b.GetComponents<IPointerEnterHandler>(), h => h.OnPointerEnter(new PointerEventData())));
                    break;
                // Both commands share one body, which reads words[0] to choose: press performs the
                // action with value 1, release cancels it with value 0.
                case "press" when words.Length == 2:
                case "release" when words.Length == 2:
                    WithAction(arg, a =>
                    {
                        if (words[0] == "press")
                        {
                            a.Perform(1f);
                        }
                        else
                        {
                            a.Cancel(0f);
                        }
                    });
                    break;
                case "move" when Vector(words, out Vector2 move):
                    WithAction("Move", a =>
                    {
                        // A zero vector cancels Move instead of performing it, so "move 0 0" ends
                        // the move input, while "move 1 0" performs (1, 0).
                        if (move == Vector2.zero)
                        {
                            a.Cancel(move);
                        }
                        else
                        {
                            a.Perform(move);
                        }
                    });
                    break;
                case "aim" when Vector(words, out Vector2 aim):
                    // Rotate is always performed, even for "aim 0 0".
                    WithAction("Rotate", a => a.Perform(aim));
                    break;
                // Seconds parse with the invariant culture, so "0.5" works in any locale.
                // Engine.Run then steps frames of 1/60 s, about 30 of them for 0.5.
                case "wait" when words.Length == 2 && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0:
                    Engine.Run(seconds);
                    break;
                case "status":
                    Console.WriteLine(Status());
                    break;
                default:
                    Console.WriteLine("Unknown command '" + line.Trim() + "'. " + Help);
                    break;
            }
        }

        /// <summary>
        /// Needs exactly three words, the last two invariant-culture floats. On any failure v stays
        /// zero and the false result sends the command to default.
        /// </summary>
        private static bool Vector(string[] words, out Vector2 v)
        {
            v = Vector2.zero;
            if (words.Length != 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                                  || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                return false;
            }

            v = new Vector2(x, y);
            return true;
        }

        /// <summary> Presses the button; in the menu the click plays out its screen animation. </summary>
        private static void Click(string name)
        {
            WithButton(name, b => b.onClick.Invoke());
            // One frame runs after the invoke so the click's effects take hold. This step and the
            // menu wait still run when no button matched.
            Engine.Step();
            // Build index 0 is treated as the menu, where 0.3 s (about 18 frames) lets the screen
            // animation play out.
            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                Engine.Run(0.3f);
            }
        }

        private static void WithButton(string name, Action<Button> use)
        {
            // Matches the GameObject name exactly; when several buttons share a name, the first
            // one found is used.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
            if (button == null)
            {
                Console.WriteLine("No button '" + name + "' on screen.");
                return;
            }

            use(button);
        }

        private static void WithAction(string name, Action<InputAction> use)
        {
            // Unity's bool test on PlayerEntity.inst makes actions null when there is no live
            // player, and the error message below then reports that.
            InputManager.PlayerActions actions = PlayerEntity.inst ? PlayerEntity.inst.playerController.PlayerInputManager.Player : null;
            // Unknown names give null. The error lists only Action1 to Action3 because the move
            // and aim commands supply Move and Rotate themselves.
            InputAction action = actions == null ? null : name switch
            {
                "Action1" => actions.Action1,
                "Action2" => actions.Action2,
                "Action3" => actions.Action3,
                "Move" => actions.Move,
                "Rotate" => actions.Rotate,
                _ => null
            };
            if (action == null)
            {
                Console.WriteLine(actions == null ? "No player here." : "Unknown action '" + name + "' (Action1, Action2, Action3).");
                return;
            }

            use(action);
            // One frame runs after every input so that its effect shows in the next status line.
            Engine.Step();
        }

        private static T Find<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            // Null when no active object has that name or the object has no T component.
            return go ? go.GetComponent<T>() : null;
        }

        private static string F(float f)
        {
            // Two decimals with a dot separator, for example 0.5 gives "0.50" and 1/3 gives
            // "0.33".
            return f.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary> What a player would see, on one line. </summary>
        public static string Status()
        {
            GameObject selected = EventSystem.currentSelectedGameObject;
            // Shared tail of both status forms: the selected object's name or "-", and paused,
            // which is false when there is no GamePause.
            string common = " selected=" + (selected ? selected.name : "-") + " paused=" + (GamePause.instance && GamePause.instance.paused);
            // No LevelManager means a menu scene, so the menu form of the line is built.
            if (!LevelManager.inst)
            {
                string[] screens = { "MainMenu", "LevelSelection", "SettingsMenu", "Credits" };
                Image preview = Find<Image>("Preview");
                // Each of the four screen names must be a child of MenuHandler's object. The
                // active ones are joined with commas, for example "screen=MainMenu".
                return "screen=" + string.Join(",", screens.Where(s => MenuHandler.instance.transform.Find(s).gameObject.activeSelf)) + " preview=" + (preview && preview.overrideSprite ? preview.overrideSprite.name : "-")
                       + " play=" + (GameObject.Find("Play") != null) + " level=" + (SettingsManager.instance ? SettingsManager.instance.levelIndex : 0)
                       + " scheme=" + (SettingsManager.instance ? SettingsManager.instance.bindingGroup : "-") + " difficulty=" + LevelManager.DifficultyToString() + common;
            }

            LevelManager lm = LevelManager.inst;
            TextMeshProUGUI dialogue = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().FirstOrDefault(t => t.name == "TutorialText");
            // Victory outranks Defeat, and Defeat outranks an open tutorial dialogue; with none of
            // them the screen is Level.
            string screen = GameObject.Find("VictoryScreen") ? "Victory" : GameObject.Find("LoseScreen") ? "Defeat" : dialogue ? "Dialogue: " + dialogue.text : "Level";
            PlayerEntity player = PlayerEntity.inst;
            Image pickUp = Find<Image>("PickUpImage");
            Slider progress = Find<Slider>("ProgressBar");
            // Destroyed enemies compare equal to null in Unity, so only live ones are counted.
            // Both cooldown images and ProgressBar must exist in this branch.
            return "screen=" + screen + " level=" + lm.currentLevel + " wave=" + lm.currentWave + " enemies=" + lm.enemyInstances.Count(e => e != null)
                   + " health=" + player.healthSystem.currentHealth + "/" + player.healthSystem.maxHealth + " state=" + player.state
                   + " pickup=" + (pickUp && pickUp.sprite ? pickUp.sprite.name : "None")
                   + " cooldown1=" + F(Find<Image>("Cooldown1").fillAmount) + " cooldown2=" + F(Find<Image>("Cooldown2").fillAmount)
                   + " progress=" + F(progress.value) + common;
        }
    }
}
