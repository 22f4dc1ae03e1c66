/*
 * Tests for enemy, boss, ability and laser behaviour that drive the game the way a player would.
 * Each test starts the host, either directly or through Play, which also clicks into a level. It
 * then runs Session command lines and advances Engine in fixed 1/60 s steps through Until until a
 * condition holds. Results are read from the LevelManager, StateManager and PlayerEntity
 * singletons, and from private StateManager fields through reflection. The difficulty is static,
 * so tests that raise it put it back to 1 right after the level has spawned.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using Game;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Effects;
using Game.Enemies.Movement;
using Game.Enemies.Types;
using Game.Enemies.Types.Bosses.Boss2;
using Game.Player;
using Game.Testing;
using Levels;
using UnityEngine;
using Xunit;
using static Game.Abilities.AbilityUtility;
using static Game.Abilities.Lasers.Laser;
using Mode = Game.Effects.GroundMarker.ScaleMode;
using static UnityEngine.Object;
using State = Game.GameEntity.State;

namespace Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Seeds UnityEngine.Random with the level index so spawns repeat from run to run. Level
        /// buttons are one-based, so level 1 clicks "Level2". The 0.1 s wait lets the level load
        /// before the extra lines run.
        /// </summary>
        private static LevelManager Play(int level, params string[] lines)
        {
            Host.Start();
            UnityEngine.Random.InitState(level);
            Do("click LevelSelection", "click Level" + (level + 1), "click Play", "wait 0.1");
            Do(lines);
            return LevelManager.inst;
        }

        /// <summary>
        /// Runs each line through Session.Execute, in the given order.
        /// </summary>
        private static void Do(params string[] lines) => Array.ForEach(lines, Session.Execute);

        /// <summary>
        /// Checks done before every step, so a condition that already holds costs no step. The
        /// default 12 s allows about 720 steps. The final assert re-checks done, so a timeout fails
        /// the test.
        /// </summary>
        private static void Until(Func<bool> done, float seconds = 12)
        {
            for (float t = 0; t < seconds && !done(); t += 1 / 60f)
            {
                Engine.Step();
            }

            Assert.True(done());
        }

        /// <summary>
        /// Requests Chaos, then waits up to 12 s of simulated time for this entity to reach it.
        /// </summary>
        private static void ToChaos(GameEntity entity)
        {
            StateManager.inst.TriggerTransitionTo(State.Chaos);
            Until(() => entity.state == State.Chaos);
        }

        /// <summary>
        /// Calls Die directly, so no damage amount is involved.
        /// </summary>
        private static void Kill(params EnemyEntity[] enemies) => Array.ForEach(enemies, e => e.GetComponent<HealthSystem>().Die());

        /// <summary>
        /// Returns the field's boxed value, so the caller compares it against a boxed literal such
        /// as 8f. A wrong name makes GetField return null and GetValue throw.
        /// </summary>
        private static object Field(string name) => typeof(StateManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StateManager.inst);

        private static int Health => PlayerEntity.inst.healthSystem.currentHealth;

        /// <summary>
        /// Spawns the bullet at height 0.5 on the z axis, rotated to face the given direction, with
        /// speed 20 and damage 1.
        /// </summary>
        private static BasicBullet Bullet(float z, Vector3 direction, HealthSystem shooter, HitLayer layer)
        {
            GameObject bullet = Instantiate(Prefabs.bullet, new Vector3(0, 0.5f, z), Quaternion.Euler(BasicBullet.DirectionToEuler(direction)));
            bullet.GetComponent<BasicBullet>().SetBullet(new BasicBullet.BulletSettings { speed = 20, damage = 1, hitLayer = layer }, shooter);
            return bullet.GetComponent<BasicBullet>();
        }

        [Fact]
        public void RunnersTurnInChaosDieInTheDeathZoneAndEnrage()
        {
            // Level 1 with the player moving right for 1 s. The first runner must move straight
            // toward -z. Moving the second enemy to z 80 must remove it from enemyInstances within
            // 0.05 s.
            LevelManager lm = Play(1, "move 1 0", "wait 1", "move 0 0");
            EnemyEntity runner = lm.enemyInstances[0];
            Rigidbody rb = runner.GetComponent<Rigidbody>();
            Assert.True(rb.velocity.normalized == Vector3.back);
            EnemyEntity lost = lm.enemyInstances[1];
            lost.transform.position = new Vector3(0, 0.5f, 80);
            Engine.Run(0.05f);
            Assert.DoesNotContain(lost, lm.enemyInstances);

            // Chaos must turn the runner off its straight course. Killing every other enemy must
            // enrage it, after which its heading must come within a dot product of 0.9 of the
            // direction to the player, about 26 degrees.
            ToChaos(runner);
            Assert.True(rb.velocity.normalized != Vector3.back);
            Kill(lm.enemyInstances.Skip(1).ToArray());
            Assert.True(lm.enrageRunners && runner.GetComponent<MovementPatternMb>().enraged);
            Transform player = PlayerEntity.inst.transform;
            Until(() => Vector3.Dot(rb.velocity.normalized, (player.position - runner.transform.position).normalized) > 0.9f);
        }

        [Fact]
        public void BulletShieldEnemyShieldsInOrderAndShootsInChaos()
        {
            // At difficulty 3, level 1 must hold exactly one BulletShieldEnemy, because Single
            // throws otherwise, and a BasicShield must exist.
            LevelManager.SetDifficulty(3);
            LevelManager lm = Play(1, "move 1 0", "wait 1", "move 0 0");
            LevelManager.SetDifficulty(1);
            BulletShieldEnemy enemy = lm.enemyInstances.OfType<BulletShieldEnemy>().Single();
            Assert.True(FindObjectOfType<BasicShield>());
            Kill(lm.enemyInstances.OfType<NoAttackEnemy>().ToArray());

            // 2.6 s into Chaos neither a shield nor a bullet may exist. Once the player's health
            // first drops below 10 it must read exactly 8.
            ToChaos(enemy);
            Engine.Run(2.6f);
            Assert.False(FindObjectOfType<BasicShield>() || FindObjectOfType<BasicBullet>());
            Until(() => Health < 10);
            Assert.Equal(8, Health);
        }

        [Fact]
        public void LaserEnemyFiresAlongItsMarkerInChaosAndRetractsInOrder()
        {
            // Clears the first wave and waits for the next one. The extra step lets its spawns
            // settle before the NoAttackEnemy instances are removed, leaving a single LaserEnemy.
            LevelManager lm = Play(1, "move -1 0", "wait 1", "move 0 0");
            Kill(lm.enemyInstances.ToArray());
            Until(() => lm.enemyInstances.Count > 0);
            Engine.Step();
            Kill(lm.enemyInstances.OfType<NoAttackEnemy>().ToArray());
            LaserEnemy enemy = lm.enemyInstances.OfType<LaserEnemy>().Single();
            Transform part = enemy.chaosParts[0].transform;

            // Chaos must enable the chaos core, hide the order model and push the first chaos part
            // past local x -0.8.
            ToChaos(enemy);
            Assert.True(enemy.chaosCore.enabled && !enemy.orderModel.gameObject.activeSelf && part.localPosition.x < -0.8f);
            // The enemy fires only after its marker's X scale reaches 1.5 and it has stopped. The
            // first segment must then hit only the player, with a playing effect, and the laser
            // must later return to charging.
            Until(() => enemy.laserMarker.markerX.localScale.x >= 1.5f && enemy.GetComponent<Rigidbody>().velocity == Vector3.zero);
            Until(() => Health < 10);
            HitPair hit = enemy.laser.laserSegments[0].hitPairs.Single();
            Assert.True(hit.t == PlayerEntity.inst.transform && hit.effect.isPlaying);
            Until(() => !hit.effect.isPlaying);
            Until(() => enemy.laser.state == LaserState.charging);

            // Back in Order, the laser is inactive, the model is shown and the part is back at
            // exactly -0.5.
            Until(() => enemy.state == State.Order);
            Assert.True(enemy.laser.state == LaserState.inactive && enemy.orderModel.gameObject.activeSelf && part.localPosition.x == -0.5f);
        }

        [Fact]
        public void TrainingDummyGetsItsHealthBackAtDeath()
        {
            // Aims at screen point (960, 800) and fires Action1 in Chaos. Once the dummy's death
            // effect plays, its health must be back at maximum and it must still be the only
            // enemy.
            LevelManager lm = Play(4, "aim 960 800");
            DummyHealthSystem dummy = lm.enemyInstances[0].GetComponent<DummyHealthSystem>();
            ToChaos(PlayerEntity.inst);
            Do("press Action1");
            Until(() => dummy.currentHealth < dummy.maxHealth);
            Until(() => dummy.deathFX.isPlaying);
            Assert.Equal(dummy.maxHealth, dummy.currentHealth);
            Assert.Single(lm.enemyInstances);
        }

        [Fact]
        public void BossOneShieldsWithAddsAndFiresFansGrowingWithParries()
        {
            // Level 2 boss. A player bullet sent forward from z 9 must vanish, and on hitting the
            // boss it must raise extraBullets from 0 to 1.
            LevelManager lm = Play(2);
            BossEnemy boss = (BossEnemy)lm.enemyInstances[0];
            Assert.Equal(8f, Field("_stateProgressSpeed"));
            FullShield shield = FindObjectOfType<FullShield>();
            BasicBullet bullet = Bullet(9, Vector3.forward, PlayerEntity.inst.healthSystem, HitLayer.EnemyBlocked);
            Until(() => !bullet);
            Assert.Equal(1, boss.extraBullets);

            // Once the boss reaches (0, 0, 10) it must sit on the Invincible layer next to four
            // adds. Killing the adds and stepping once must destroy the FullShield, which a
            // destroyed object fails as a bool.
            Until(() => boss.transform.position == new Vector3(0, 0, 10));
            Assert.Equal((int)HitLayer.Invincible, boss.gameObject.layer);
            Assert.Equal(5, lm.enemyInstances.Count);
            Kill(lm.enemyInstances.Skip(1).ToArray());
            Engine.Step();
            Assert.False(shield);

            // Entering Chaos must fire extraBullets + 4 bullets at once, 5 here. The boss's death
            // must raise _stateProgressSpeed from 8 to 20.
            ToChaos(boss);
            Assert.Equal(boss.extraBullets + 4, FindObjectsOfType<BasicBullet>().Length);
            Kill(boss);
            Engine.Step();
            Assert.Equal(20f, Field("_stateProgressSpeed"));
        }

        [Fact]
        public void BossTwoFracturesPillarsLoopsAttacksAndPillarsShatter()
        {
            // A speed of 6000 makes the boss reach each pillar almost at once. The base speed is
            // restored afterwards, so the later speed-up check starts from it.
            LevelManager lm = Play(3);
            Boss2Enemy boss = (Boss2Enemy)lm.enemyInstances[0];
            Boss2Movement movement = boss.GetComponent<Boss2Movement>();
            movement.movementSpeed = 6000;
            Until(() => boss.pillars.All(p => p.fractured));
            movement.movementSpeed = movement.baseMovementSpeed;
            // After fracturing, the boss waits at the centre with the state transition paused,
            // until every pillar laser is active and a transition starts.
            Assert.True(boss.transform.position == new Vector3(0, 0, 10) && (bool)Field("_transitionPaused"));
            Until(() => boss.pillars.All(p => p.laser.state != LaserState.inactive));
            Until(() => StateManager.inst.TransitionStatus != StateManager.Transition.Inactive);

            HealthSystem hs = boss.GetComponent<HealthSystem>();
            // Deals one more than half the maximum health, for example 51 of 100, to cross the
            // boss's half-health point.
            hs.DealDamage(hs.maxHealth / 2 + 1);
            Assert.True(!boss.centerCover.gameObject.activeSelf && boss.centerOnDeath.isPlaying);
            Until(() => movement.movementSpeed > movement.baseMovementSpeed);

            // A killed pillar shatters and leaves the wave count at 0. Its shockwave collider must
            // grow within 0.2 s, and again within 0.2 s of a later Fire(0).
            BossPillar pillar = boss.pillars[0];
            Kill(pillar);
            Assert.True(pillar.shattered && lm.currentWaveEnemyCount == 0);
            CapsuleCollider wave = pillar.shockwave.GetComponent<CapsuleCollider>();
            Engine.Run(0.2f);
            Assert.True(wave.radius > 0);
            Engine.Run(0.5f);
            pillar.Fire(0);
            Engine.Run(0.2f);
            Assert.True(wave.radius > 0);
        }

        [Fact]
        public void AbilitiesParryExplodeAndShock()
        {
            // Holds Action1 while the dummy's bullet flies from z 4 toward the player. Because the
            // dummy is the shooter, the parried bullet must cost it exactly 1 health and play the
            // parry sound.
            LevelManager lm = Play(4, "aim 960 800", "press Action1");
            HealthSystem dummy = lm.enemyInstances[0].GetComponent<HealthSystem>();
            BasicBullet bullet = Bullet(4, Vector3.back, dummy, HitLayer.PlayerBlocked);
            Until(() => !bullet);
            Assert.Equal(dummy.maxHealth - 1, dummy.currentHealth);
            Assert.Equal(Prefabs.parrySound, FindObjectOfType<AudioSource>().lastClip);

            // Holds Action2 for 0.5 s in Chaos. The explosion's scale must be near 3 at 0.3 s and
            // below 2 at 0.7 s, by which time the dummy has lost 4 health in total.
            Do("release Action1");
            ToChaos(PlayerEntity.inst);
            Do("press Action2", "wait 0.5", "release Action2");
            Transform explosion = FindObjectOfType<Explosion>().transform;
            Engine.Run(0.3f);
            Assert.InRange(explosion.localScale.x, 2.9f, 3.3f);
            Engine.Run(0.4f);
            Assert.True(explosion.localScale.x < 2 && dummy.currentHealth == dummy.maxHealth - 4);

            // A shockwave triggered at z 3 must take 2 more, for a total of 6.
            Instantiate(Prefabs.shockwave, new Vector3(0, 0.5f, 3), Quaternion.identity).GetComponent<Shockwave>().Trigger();
            Engine.Run(0.4f);
            Assert.Equal(dummy.maxHealth - 6, dummy.currentHealth);
        }

        [Fact]
        public void LineMovementWrapsAtEachSide()
        {
            EnemyEntity runner = Play(1).enemyInstances[0];
            foreach (Vector3 side in new[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
            {
                // Puts the runner 21 units out along a side, offset 5 on the other axis. For
                // example, right gives (21, 0.5, 5), which must wrap within 0.2 of (-21, 0.5, 5),
                // 42 units back.
                Vector3 outside = side * 21 + new Vector3(side.z * 5, 0.5f, side.x * 5);
                // Resetting to an inside point first keeps one side's wrap from carrying into the
                // next.
                runner.transform.position = new Vector3(5, 0.5f, 5);
                Engine.Run(0.05f);
                runner.transform.position = outside;
                Engine.Run(0.05f);
                Assert.True(Vector3.Distance(outside - side * 42, runner.transform.position) < 0.2f);
            }
        }

        [Fact]
        public void BossFanAnglesForOddAndEvenCounts()
        {
            BossEnemy boss = (BossEnemy)Play(2).enemyInstances[0];
            // Forces Chaos without a transition so that ShootBullets aims a fan. Three bullets are
            // expected at -60, 0 and 60 degrees, and four at -45, -15, 15 and 45.
            boss.state = State.Chaos;
            foreach (float[] angles in new[] { new[] { -60f, 0, 60 }, new[] { -45f, -15, 15, 45 } })
            {
                // Destroys leftover bullets at once, so only the new fan is counted.
                FindObjectsOfType<BasicBullet>().ToList().ForEach(b => DestroyImmediate(b.gameObject));
                boss.extraBullets = angles.Length - 3;
                ((IEnumerator)typeof(BossEnemy).GetMethod("ShootBullets", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(boss, null)).MoveNext();
                Vector3[] directions = FindObjectsOfType<BasicBullet>().Select(b => b.transform.up).ToArray();
                Assert.Equal(angles.Length, directions.Length);
                Assert.All(angles, a => Assert.Contains(directions, d => d == Quaternion.Euler(0, a, 0) * Vector3.back));
            }
        }

        [Fact]
        public void AttackPillarLasersPatterns()
        {
            Boss2Enemy boss = (Boss2Enemy)Play(3).enemyInstances[0];
            Until(() => boss.pillars.All(p => p.fractured));
            // Each laser's forward is mapped to one of eight 45-degree steps, with +z as 0. Adding
            // 8 before % keeps negative angles positive, so -x at -90 degrees gives -2 + 8 = 6.
            // Lasers longer than 12 add 10.
            int[] Fire(int pattern)
            {
                boss.AttackPillarLasers(pattern);
                return boss.pillars.Select(p => p.laser.transform.forward).Select(f => Mathf.RoundToInt(MathF.Atan2(f.x, f.z) * (180 / MathF.PI) / 45 + 8) % 8)
                    .Zip(boss.pillars, (d, p) => d + (p.laser.GetSettings().length > 12 ? 10 : 0)).ToArray();
            }

            // Pattern 5 must give one long diagonal laser and three short cardinal ones. Pattern 6
            // must give four long diagonal lasers.
            Assert.Equal(new[] { 11, 4, 6, 0 }, Fire(5));
            Assert.Equal(new[] { 11, 17, 15, 13 }, Fire(6));
            // Pattern 0 must point all lasers the same short cardinal way. Pattern 1 must use two
            // cardinal directions, with the first pillar matching the second or the fourth.
            int[] cross = Fire(0);
            Assert.True(cross.Distinct().Count() == 1 && cross[0] % 2 == 0 && cross[0] < 10);
            int[] split = Fire(1);
            Assert.True(split.Distinct().Count() == 2 && split.All(d => d % 2 == 0 && d < 10) && (split[0] == split[1] || split[0] == split[3]));

            // Captures standard error so the message printed for the unhandled pattern 3 can be
            // checked, then restores it before asserting.
            TextWriter errors = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            boss.AttackPillarLasers(3);
            Console.SetError(errors);
            Assert.Contains("Pillar laser pattern not implemented!", log.ToString());
        }

        [Fact]
        public void GroundMarkerScaleModes()
        {
            Host.Start();
            foreach (Mode mode in Enum.GetValues<Mode>())
            {
                // Each mode gets a fresh marker, which grows toward x 2 and z 3 at 5 per second
                // from a scale of 1.
                GroundMarker marker = Instantiate(Prefabs.laserEnemy.GetComponent<LaserEnemy>().laserMarker);
                Transform x = marker.markerX, z = marker.markerZHolder;
                int done = 0;
                bool xFirst = true, zFirst = true;
                marker.Initialize(_ => done++, new GroundMarker.GroundMarkerSettings { scaleMode = mode, targetScale = new Vector3(2, 1, 3), scaleSpeed = Vector3.one * 5 });
                marker.Activate();
                Until(() =>
                {
                    // xFirst survives only if z stays at 1 until x reaches 2. zFirst is the mirror
                    // case.
                    xFirst &= z.localScale.z == 1 || x.localScale.x >= 2;
                    zFirst &= x.localScale.x == 1 || z.localScale.z >= 3;
                    return done > 0;
                }, 2);
                // The callback must run exactly once within 2 s. x must reach its target unless
                // the mode is z, and z must reach its target unless the mode is x.
                Assert.Equal((1, mode != Mode.z, mode != Mode.x), (done, x.localScale.x >= 2, z.localScale.z >= 3));
                // Only modes x and xz keep xFirst, and only z and zx keep zFirst. Any other mode
                // must leave both false.
                Assert.Equal((mode is Mode.x or Mode.xz, mode is Mode.z or Mode.zx), (xFirst, zFirst));
            }
        }

        [Fact]
        public void GetHitsOfLasers()
        {
            Host.Start();
            // A shield on the player layer sits at z 3, ahead of a laser at the origin, with a
            // runner behind at z -4. The laser is allowed one reflection toward the enemy layer.
            Transform shield = Instantiate(Prefabs.basicShield, new Vector3(0, 0.5f, 3), Quaternion.identity).transform.GetChild(0);
            shield.gameObject.layer = Host.Player;
            Transform enemy = Instantiate(Prefabs.runner, new Vector3(0, 0.5f, -4), Quaternion.identity);
            LaserSettings settings = Prefabs.LaserSettings(Host.Player, 1, 20, 0);
            settings.blockMode = LaserSettings.BlockMode.reflectable;
            settings.reflections = 1;
            settings.reflectionLayers = 1 << Host.Enemy;
            DirectionalLaser laser = Instantiate(Prefabs.playerLaser).GetComponent<DirectionalLaser>();
            laser.Initialize(settings, null);

            // The shield parries the laser. The first segment ends at the shield, and the
            // reflected one passes the shield and hits the runner, three hits in total.
            var (hits, segments) = laser.GetHits();
            Assert.True(laser.parriedByShield && hits.Count == 3);
            Assert.Equal(new[] { shield }, segments[0].Select(h => h.transform));
            Assert.Equal(new[] { shield, enemy }, segments[1].Select(h => h.transform));

            // A runner on the player layer at z 1.5 must now be hit before the shield in the first
            // segment.
            Transform front = Instantiate(Prefabs.runner, new Vector3(0, 0.5f, 1.5f), Quaternion.identity);
            front.gameObject.layer = Host.Player;
            segments = laser.GetHits().Item2;
            Assert.Equal(new[] { front, shield }, segments[0].Select(h => h.transform));
            Assert.Equal(new[] { shield, enemy }, segments[1].Select(h => h.transform));

            DirectionalLaser plain = Instantiate(Prefabs.playerLaser, Vector3.zero, Quaternion.LookRotation(Vector3.back)).GetComponent<DirectionalLaser>();
            plain.Initialize(Prefabs.LaserSettings(Host.Enemy, 1, 20, 0), null);
            // A laser facing -z must report no hits for GetHits(3, 2) and one hit for GetHits(4,
            // 2).
            Assert.Equal((0, 1), (plain.GetHits(3, 2).Item1.Count, plain.GetHits(4, 2).Item1.Count));

            // With the enemy moved to z -16, GetHits must return a single segment.
            enemy.position = new Vector3(0, 0.5f, -16);
            Assert.Single(laser.GetHits().Item2);
        }
    }
}
