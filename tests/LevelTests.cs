/*
 * Tests for level flow: loading, waves, progress, the chaos and order cycle, winning, losing,
 * pausing, the tutorial and resetting. Open starts the host, runs any given lines first, for
 * example settings clicks, then clicks into the level and returns LevelManager.inst. Play runs
 * Session command lines, in which "wait" advances simulated time. Kill deals 999 damage to each
 * enemy that still exists, and Alive counts enemies that exist. Shown, Sound and InputOn read UI
 * objects, the last clip played and the Action1 input state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DefaultNamespace;
using Example;
using Game;
using Game.Enemies.Movement;
using Game.Enemies.Types;
using Game.Player;
using Levels;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using S = Game.GameEntity.State;
using T = Levels.StateManager.Transition;

namespace Tests
{
    public class LevelTests
    {
        private static LevelManager Open(int level, params string[] before)
        {
            Host.Start();
            Play(before.Concat(new[] { "click LevelSelection", "click Level" + (level + 1), "click Play", "wait 0.1" }).ToArray());
            return LevelManager.inst;
        }

        private static void Play(params string[] lines) => Array.ForEach(lines, Session.Execute);

        /// <summary>
        /// The Where filter skips destroyed enemies, which compare false. ToList copies the list
        /// first, so removals during damage do not break the loop.
        /// </summary>
        private static void Kill(IEnumerable<EnemyEntity> enemies) => enemies.Where(e => e).ToList().ForEach(e => e.GetComponent<HealthSystem>().DealDamage(999));

        private static int Alive => LevelManager.inst.enemyInstances.Count(e => e);

        private static bool Shown(string name) => GameObject.Find(name) != null;

        private static string Sound => AudioManager.instance.GetComponent<AudioSource>().lastClip.name;

        private static bool InputOn => PlayerEntity.inst.playerController.PlayerInputManager.Player.Action1.enabled;

        [Fact]
        public void LevelStart()
        {
            // Level 3 must place 400 floor tiles, the first at corner (-20, 0, -20) with scale (2,
            // 1, 2). It must put each level object at its data position and count five enemies
            // with 80 HP plus the boss's maximum health.
            LevelManager lm = Open(3);
            Assert.Same(LevelInfoHolder.instance.levels, lm.levels);
            Assert.Equal(400, lm.floorTiles.Count);
            Assert.Equal(new Vector3(-20, 0, -20), lm.floorTiles[0].transform.position);
            Assert.Equal(new Vector3(2, 1, 2), lm.floorTiles[0].transform.localScale);
            Assert.Equal(lm.levels[3].levelObjects.Select(o => o.position), lm.levelObjectInstances.Select(t => t.position));
            Assert.Equal(5, lm.totalEnemyCount);
            Assert.Equal(80 + Prefabs.boss2.GetComponent<HealthSystem>().maxHealth, lm.totalEnemyHP);
            Assert.True(lm.currentWave == 0 && Alive == 1);
        }

        [Fact]
        public void WavesComeAfterTheDelayAndTheLastClearedWins()
        {
            // Difficulty 3 applies only while the level spawns. Making wave 3 spawn before its
            // wave is cleared lets the last loop pass leave enemies alive. Turning off player
            // collisions keeps the enemies from ending the run.
            LevelManager.SetDifficulty(3);
            LevelManager lm = Open(1);
            LevelManager.SetDifficulty(1);
            lm.levels[1].waves[3].spawnIfNotClear = true;
            PlayerEntity.inst.DisableCollisions();
            // Rounded x positions of the first wave, with the fifth enemy near z -15, and runner
            // health 6 at difficulty 3.
            Assert.Equal(new float[] { -1, 1, -1, 1, 0 }, lm.enemyInstances.Select(e => MathF.Round(e.transform.position.x)));
            Assert.InRange(lm.enemyInstances[4].transform.position.z, -15.5f, -14.5f);
            Assert.Equal(6, lm.enemyInstances[0].GetComponent<HealthSystem>().maxHealth);
            int[] alive = { 0, 9, 20, 31 };
            for (int w = 1; w < 4; w++)
            {
                // Kill lists its targets at once, so w is read while it is current. On w 3 nothing
                // is killed.
                Kill(lm.enemyInstances.Where(_ => w < 3));
                // No new wave may appear within 1.5 s, but the next one must be there by 2.3 s.
                // The alive counts are 9, then 20, then 20 + 11 = 31 with wave 3 on top of the
                // living enemies.
                Play("wait 1.5");
                Assert.Equal(w < 3 ? 0 : 20, Alive);
                Play("wait 0.8");
                Assert.Equal(alive[w], Alive);
            }

            Kill(lm.enemyInstances);
            // Clearing the last wave must show the victory screen and play "Victory" within 0.5 s.
            Play("wait 0.5");
            Assert.True(Shown("VictoryScreen"));
            Assert.Equal("Victory", Sound);
        }

        [Fact]
        public void ProgressBar()
        {
            LevelManager lm = Open(1);
            Slider bar = GameObject.Find("ProgressBar").GetComponent<Slider>();
            HealthSystem runner = lm.enemyInstances[0].GetComponent<HealthSystem>();
            int hp = runner.currentHealth;
            // Damage equal to the current health kills the first runner.
            runner.DealDamage(hp);
            lm.currentWave = 2;
            // The three counter modes are tried in enum order. With the wave set to 2, mode 0 must
            // read 0.5, mode 1 one enemy out of totalEnemyCount, and mode 2 the dead runner's HP
            // out of totalEnemyHP. Each is checked after one step, to 3 decimals.
            float[] expected = { 0.5f, 1f / lm.totalEnemyCount, (float)hp / lm.totalEnemyHP };
            for (int m = 0; m < 3; m++)
            {
                lm.progressionCounterMode = (LevelManager.ProgressionCounterMode)m;
                Engine.Step();
                Assert.Equal(expected[m], bar.value, 3);
            }
        }

        [Fact]
        public void ChaosOrderCycle()
        {
            LevelManager lm = Open(4);
            StateManager sm = StateManager.inst;
            EnemyEntity dummy = lm.enemyInstances[0];
            // The dummy is placed far from the player, and the test expects it to change state
            // before the player does.
            dummy.transform.position = new Vector3(-15, 0.5f, 5);
            object map = Shader.GetGlobal("TransitionMap");
            // Waits, then checks the transition status and the player's state. The dummy's state
            // must match d, or the player's state when d is null.
            void Expect(float wait, T t, S player, S? d = null)
            {
                Play("wait " + wait);
                Assert.Equal(t, sm.TransitionStatus);
                Assert.Equal(player, PlayerEntity.inst.state);
                Assert.Equal(d ?? player, dummy.state);
            }

            sm.Reset(S.Order);
            // Starting in Order, no transition may begin within 4.9 s. By 6 s a Chaos transition
            // must be running and must have reached only the dummy. The player follows by 8 s and
            // the transition ends by 10.1 s, with a new TransitionMap.
            Expect(4.9f, T.Inactive, S.Order);
            Expect(1.1f, T.Chaos, S.Order, S.Chaos);
            Expect(2, T.Chaos, S.Chaos);
            Expect(2.1f, T.Inactive, S.Chaos);
            Assert.NotSame(map, Shader.GetGlobal("TransitionMap"));
            // A pause must hold Chaos for 10 s. After Unpause(true) and a manual trigger, Order
            // must be reached within 5.2 s and then hold for 10 s, with the first map restored.
            sm.Pause();
            Expect(10, T.Inactive, S.Chaos);
            sm.Unpause(true);
            sm.TriggerTransition();
            Expect(5.2f, T.Inactive, S.Order);
            Expect(10, T.Inactive, S.Order);
            Assert.Same(map, Shader.GetGlobal("TransitionMap"));
            sm.Unpause();
            // Requesting the state already held must start nothing. Requesting Chaos must start a
            // transition within 0.1 s, and triggering again must leave Order inactive within 0.3
            // s.
            sm.TriggerTransitionTo(S.Order);
            Expect(0.1f, T.Inactive, S.Order);
            sm.TriggerTransitionTo(S.Chaos);
            Expect(0.1f, T.Chaos, S.Order);
            sm.TriggerTransition();
            Expect(0.3f, T.Inactive, S.Order);
            // With a 1 s state and a 0.5 s transition, Chaos must be reached by 1.7 s, since 1 +
            // 0.5 = 1.5.
            sm.SetStateDuration(1);
            sm.SetTransitionDuration(0.5f);
            sm.Reset(S.Order);
            Expect(1.7f, T.Inactive, S.Chaos);
            sm.Pause();
            // With the transition start turned off, Order must return within 0.1 s. Reset must
            // then set Chaos at once.
            sm.SetTransitionStart(false);
            Expect(0.1f, T.Inactive, S.Order);
            sm.Reset(S.Chaos);
            Expect(0.1f, T.Inactive, S.Chaos);
            Assert.Throws<ArgumentNullException>(() => sm.SetTransitionMaps(null));
        }

        [Fact]
        public void LevelEnd()
        {
            Open(3);
            // A 99-damage hit must show the lose screen with a NextLevel button, play "Defeat" and
            // freeze time.
            PlayerEntity.inst.healthSystem.DealDamage(99);
            Assert.True(Shown("LoseScreen") && Shown("NextLevel") && !Shown("VictoryScreen"));
            Assert.Equal("Defeat", Sound);
            Assert.Equal(0, Time.timeScale);
            // Retry must reload level 3 and NextLevel must load level 4, both with time running
            // again. EndLevel(false) shows the lose screen again before the next click.
            foreach (string button in new[] { "Retry", "NextLevel" })
            {
                Play("click " + button, "wait 0.1");
                Assert.Equal(1, Time.timeScale);
                Assert.Equal(button == "Retry" ? 3 : 4, LevelManager.inst.currentLevel);
                LevelManager.inst.EndLevel(false);
            }

            // On level 4 the lose screen has no NextLevel. MainMenu must load scene 0 with time
            // running.
            Assert.False(Shown("NextLevel"));
            Play("click MainMenu");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Tutorial()
        {
            // Picks the gamepad scheme before entering the tutorial level, so the first text names
            // gamepad sticks.
            LevelManager lm = Open(0, "click Settings", "click gamepad", "click Back");
            PlayerEntity.inst.DisableCollisions();
            List<TMPro.TextMeshProUGUI> texts = IngameUIHandler.inst.tutorialDialogueTexts;
            int Showing() => texts.FindIndex(t => t.gameObject.activeInHierarchy);
            Assert.Equal("Move with Left Stick and aim with Right Stick.", texts[0].text);
            Assert.False(InputOn);
            // Five dialogue texts, each shown in turn while the game is paused and input is off.
            // Closing an even-indexed text hides the dialogue and resumes play. Closing an
            // odd-indexed one goes straight to the next text.
            for (int text = 0; text < 5; text++)
            {
                Assert.Equal(text, Showing());
                Assert.True(GamePause.instance.paused);
                Play("click CloseDialogue");
                if (text % 2 == 0)
                {
                    Assert.Equal(-1, Showing());
                    Assert.False(GamePause.instance.paused);
                    // After the fifth text a 6 s wait must reach Chaos, and the earlier ones keep
                    // Order. Two rounds of clearing enemies and waiting 5 s then move the tutorial
                    // on.
                    Play(text == 4 ? "wait 6" : "wait 0");
                    Assert.Equal(text == 4 ? S.Chaos : S.Order, PlayerEntity.inst.state);
                    for (int i = 0; i < 2; i++)
                    {
                        Kill(lm.enemyInstances);
                        Play("wait 5");
                    }
                }
            }

            Assert.Equal(S.Chaos, PlayerEntity.inst.state);
            Assert.Equal(5, Showing());
        }

        [Fact]
        public void ResetLevel()
        {
            LevelManager lm = Open(1);
            PlayerEntity player = PlayerEntity.inst;
            StateManager.inst.Reset(S.Chaos);
            Play("move 1 0", "wait 1", "move 0 0", "wait 4.5");
            Assert.True(player.healthSystem.currentHealth < 10);
            // A Laser pickup spawned on the player must be collected within 0.1 s and shown on the
            // pickup image.
            PickUpManager.inst.SpawnPickUp(player.transform.position, 1, PickUp.Laser);
            Play("wait 0.1");
            Image pickUp = GameObject.Find("PickUpImage").GetComponent<Image>();
            Assert.Equal("Laser", pickUp.sprite.name);
            // Gathers the pickups, enemy projectiles and enemies that still exist, all of which
            // the reset must destroy.
            List<Transform> gone = UnityEngine.Object.FindObjectOfType<Game.Testing.PickUpSpawner>().instances.Where(t => t)
                .Concat(lm.enemyProjectiles).Concat(lm.enemyInstances.Select(e => e.transform)).ToList();
            Assert.NotEmpty(lm.enemyProjectiles);
            lm.EndLevel(false);
            // The reset must put the player back at (0, 0.5, 0) with 10 health, an empty pickup,
            // the Order state, running time, active input and an enabled collider.
            lm.ResetLevel();
            Play("wait 0.1");
            Assert.All(gone, t => Assert.True(t == null));
            Assert.Equal(new Vector3(0, 0.5f, 0), player.transform.position);
            Assert.Equal(10, player.healthSystem.currentHealth);
            Assert.Equal("None", pickUp.sprite.name);
            Assert.Equal(S.Order, player.state);
            Assert.True(Time.timeScale == 1 && InputOn && player.GetComponent<Collider>().enabled);

            // Starting level 3 twice around a reset must leave only one set of four level objects.
            lm.StartLevel(3, true);
            lm.ResetLevel();
            lm.StartLevel(3, true);
            Assert.Equal(4, lm.levelObjectInstances.Count);
        }

        [Fact]
        public void GamePauseAndLasers()
        {
            LevelManager.SetDifficulty(3);
            LevelManager lm = Open(4);
            LevelManager.SetDifficulty(1);
            HealthSystem dummy = lm.enemyInstances[0].GetComponent<HealthSystem>();
            PickUpManager.inst.SpawnPickUp(PlayerEntity.inst.transform.position, 1, PickUp.Laser);
            // A Laser pickup fired with Action3 at screen point (960, 1000) for 1 s must hurt the
            // dummy.
            Play("wait 0.1", "aim 960 1000", "press Action3", "wait 1");
            int hp = dummy.currentHealth;
            Assert.True(hp < dummy.maxHealth);
            // A pause must stop laser damage for 1 s, freeze time and turn input off. Unpausing
            // must let damage and input resume within 0.5 s.
            GamePause.instance.PauseGame();
            Play("wait 1");
            Assert.Equal(hp, dummy.currentHealth);
            Assert.True(Time.timeScale == 0 && !InputOn);
            GamePause.instance.UnpauseGame();
            Play("wait 0.5");
            Assert.True(dummy.currentHealth < hp && InputOn);
        }

        [Fact]
        public void PatternCountsAndProgressionWithoutLevelOrWave()
        {
            Host.Start();
            // Uses a bare LevelManager with no level loaded and no wave. Each of the six spawning
            // patterns, for a pack size of 5 and 2x2 enemies, must return its own count.
            LevelManager lm = new GameObject().AddComponent<LevelManager>();
            int[] counts = { 25, 16, 21, 16, 9, 8 };
            for (int p = 0; p < counts.Length; p++)
            {
                Pack pack = new Pack { packSize = 5, enemySize = new Vector3(2, 1, 2), spawningPattern = (Pack.SpawningPattern)p };
                Assert.Equal(counts[p], lm.SpawnPack(pack, false));
            }

            // With no level or wave set, progress reads 1 in wave mode. The default mode must also
            // give 1 once currentLevel is 0.
            Assert.Equal(1, lm.GetProgression(LevelManager.ProgressionCounterMode.wave));
            lm.currentLevel = 0;
            Assert.Equal(1, lm.GetProgression());
        }

        [Fact]
        public void EnemyDestroyedForAnAddAndTheEnrageThreshold()
        {
            LevelManager lm = Open(1);
            List<EnemyEntity> e = lm.enemyInstances.ToList();
            // Spawns one extra runner through SpawnPack with both flags set. Killing it must leave
            // the original five enemies, a wave count of 5 and 4 runners.
            lm.SpawnPack(new Pack { packSize = 1, prefab = Prefabs.runner }, true, true);
            Play("wait 0.1");
            Kill(new[] { lm.enemyInstances[5] });
            Assert.Equal(e, lm.enemyInstances);
            Assert.Equal(5, lm.currentWaveEnemyCount);
            Assert.Equal(4, lm.currentRunners);
            lm.enrageThreshold = 0.5f;
            // With a threshold of 0.5, enrage must stay off before each of the first three kills,
            // and be on, with the last runner e[2] enraged, after them.
            foreach (int i in new[] { 0, 1, 4 })
            {
                Assert.False(lm.enrageRunners);
                Kill(new[] { e[i] });
            }

            Assert.True(lm.enrageRunners && e[2].GetComponent<MovementPatternMb>().enraged);
        }

        [Fact]
        public void KeyNamesOfEachScheme()
        {
            Open(0);
            List<TMPro.TextMeshProUGUI> texts = IngameUIHandler.inst.tutorialDialogueTexts;
            // Captures standard error to check the message about a keybinding index.
            TextWriter stderr = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            string keys = "[key_movement] [key_rotation] [key_fire0] [key_fire1] [key_fire2] [key_pause]";
            string[] schemes = { "wasd_mouse", "wasd_arrows", "gamepad", "joystick" };
            string[] expected =
            {
                "WASD your Mouse Left Mouse Button Right Mouse Button Space Esc", "WASD Arrow Keys Space Left Shift Left Ctrl Esc",
                "Left Stick Right Stick Right Trigger Left Trigger Left Shoulder Start", keys
            };
            // For each scheme, a placeholder line is written into the next dialogue text, and
            // opening dialogue 0 must replace each placeholder with that scheme's key names. For
            // wasd_mouse, [key_movement] becomes "WASD". The joystick scheme must leave the line
            // unchanged.
            for (int i = 0; i < 4; i++)
            {
                SettingsManager.instance.bindingGroup = schemes[i];
                texts[i + 1].text = keys;
                IngameUIHandler.inst.OpenTutorialDialogue(0);
                Assert.Equal(expected[i], texts[i + 1].text);
            }

            Console.SetError(stderr);
            Assert.Contains("Keybinding index", errors.ToString());
        }
    }
}
