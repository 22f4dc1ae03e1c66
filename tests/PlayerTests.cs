/*
 * Exercises player movement, abilities, damage, pick-ups and the HUD inside a started level. Play
 * picks a level through the menu script, optionally switching to gamepad first. It then pauses the
 * StateManager, resets it into Order or Chaos, runs 0.1 s and returns the singleton player. Input
 * then flows through Run as Session lines, while some tests spawn bullets, explosions and lasers
 * straight from Prefabs. Results are read from health systems, HUD images and the AudioSource's
 * played clips. Level 5 is used wherever a TrainingDummy target is needed.
 */
using System;
using System.Linq;
using DefaultNamespace;
using Example;
using Game;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Enemies.Types;
using Game.Player;
using Game.Testing;
using Levels;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// level is the one-based button number, so Play(5, ...) clicks Level5.
        /// </summary>
        private static PlayerEntity Play(int level, GameEntity.State state, bool gamepad = true)
        {
            Host.Start();
            Run(gamepad ? new[] { "click Settings", "click gamepad", "click Back" } : new string[0]);
            Run("click LevelSelection", "click Level" + level, "click Play", "wait 0.1");
            StateManager.inst.Pause();
            StateManager.inst.Reset(state);
            Engine.Run(0.1f);
            return PlayerEntity.inst;
        }

        private static void Run(params string[] lines)
        {
            Array.ForEach(lines, Session.Execute);
        }

        private static void Aim(Vector3 direction)
        {
            // Only x and z are sent. In gamepad mode they form a stick direction; in mouse mode
            // they form a screen point whose y the caller places in z, as the movement test does.
            Run(FormattableString.Invariant($"aim {direction.x} {direction.z}"));
        }

        private static HealthSystem Dummy()
        {
            // Throws if the loaded level has no TrainingDummy.
            return Object.FindObjectOfType<TrainingDummy>().GetComponent<HealthSystem>();
        }

        private static float Fill(string radial)
        {
            return GameObject.Find(radial).GetComponent<Image>().fillAmount;
        }

        /// <summary> An enemy's bullet, as BulletShieldEnemy fires it, flying from 3 units ahead of the player at it. </summary>
        private static void EnemyBullet(HealthSystem shooter)
        {
            Transform player = PlayerEntity.inst.transform;
            // The bullet is rotated to fly back along -forward, so at speed 8 the 3-unit trip
            // takes about 0.375 s, which is why callers wait 0.4 s.
            GameObject bullet = Object.Instantiate(Prefabs.bullet, player.position + player.forward * 3, Quaternion.Euler(BasicBullet.DirectionToEuler(-player.forward)));
            // The shooter is recorded with the bullet. In the parry test it is the dummy, which
            // then loses the bullet's 1 damage.
            bullet.GetComponent<BasicBullet>().SetBullet(new BasicBullet.BulletSettings { speed = 8, damage = 1, hitLayer = AbilityUtility.HitLayer.PlayerBlocked }, shooter);
        }

        [Fact]
        public void MoveSetsTheVelocityAndAimFacesTheCursor()
        {
            PlayerEntity player = Play(2, GameEntity.State.Order, false);
            Rigidbody rb = player.GetComponent<Rigidbody>();
            Run("move 1 0", "wait 0.5");
            // Full speed is 6, so after 0.5 s the player is about 3 units along x, and the 2.9 to
            // 3.3 window gives some slack.
            Assert.Equal(6f, rb.velocity.x, 3);
            Assert.InRange(player.transform.position.x, 2.9f, 3.3f);

            Run("press Action2", "move 0 1");
            // While Action2 is held in Order, movement speed drops to 3, half of the normal 6.
            Assert.Equal(3f, rb.velocity.z, 3);
            Run("release Action2", "move 0 0");
            // Zero input stops the body at once instead of letting it slide.
            Assert.Equal(Vector3.zero, rb.velocity);

            Vector3 screen = Camera.main.WorldToScreenPoint(player.transform.position);
            // A point 100 pixels left of the player on screen turns it to face almost exactly -x.
            Aim(new Vector3(screen.x - 100, 0, screen.y));
            Run("wait 0.05");
            Assert.True(player.transform.forward.x < -0.99f);
        }

        [Fact]
        public void Action1ShootsInChaosAndParriesWithTheShieldInOrder()
        {
            PlayerEntity player = Play(5, GameEntity.State.Chaos);
            HealthSystem dummy = Dummy();
            Aim(dummy.transform.position - player.transform.position);
            Run("press Action1", "wait 0.1");
            // After 0.1 s of holding Action1, the cooldown radial is only partly filled.
            Assert.InRange(Fill("Cooldown1"), 0.1f, 0.6f);
            Run("wait 1", "release Action1");
            // Holding for another second must deal at least 3 damage without killing the dummy.
            Assert.InRange(dummy.currentHealth, 1, dummy.maxHealth - 3);

            StateManager.inst.Reset(GameEntity.State.Order);
            // In Order, Action1 raises a shield. The player then moves for 0.2 s so the check
            // below shows the shield following it, 1.2 units along the aim direction.
            Run("wait 0.1", "aim 1 0", "press Action1", "move 0 1", "wait 0.2", "move 0 0");
            BasicShield shield = Object.FindObjectsOfType<BasicShield>().Single();
            Assert.True((player.transform.position + Vector3.right * 1.2f - shield.transform.position).magnitude < 0.01f);

            int before = dummy.currentHealth;
            EnemyBullet(dummy);
            Run("wait 0.4", "release Action1");
            // The parried bullet leaves the player at 10 health and takes 1 from its shooter
            // instead, with Parry as the last clip played.
            Assert.Equal(10, player.healthSystem.currentHealth);
            Assert.Equal(before - 1, dummy.currentHealth);
            Assert.Equal("Parry", AudioManager.instance.GetComponent<AudioSource>().lastClip.name);
        }

        [Fact]
        public void Action2ExplodesInChaosAndDashesShieldedInOrder()
        {
            PlayerEntity player = Play(5, GameEntity.State.Chaos);
            HealthSystem dummy = Dummy();
            Vector3 toDummy = dummy.transform.position - player.transform.position;
            Aim(toDummy);
            // The wait (distance - 2) / 6 assumes the marker starts 2 units out and advances 6
            // units per second, so it reaches the dummy. For a dummy 8 units away, that is 1 s.
            Run("press Action2", FormattableString.Invariant($"wait {(toDummy.magnitude - 2) / 6}"));
            Transform marker = player.transform.Find("Marker");
            Assert.True(marker.gameObject.activeSelf && marker.localPosition.z > 5);
            Run("release Action2", "wait 0.2");
            // The explosion takes exactly 3 from the full-health dummy.
            Assert.Equal(dummy.maxHealth - 3, dummy.currentHealth);
            Assert.InRange(Fill("Cooldown2"), 0.05f, 0.2f);

            Run("press Action2", "wait 0.3", "release Action2");
            // A second press during the cooldown must not add another Explosion.
            Assert.Single(Object.FindObjectsOfType<Explosion>());

            Run("wait 2");
            StateManager.inst.Reset(GameEntity.State.Order);
            Run("wait 0.1", "aim -1 0", "press Action2", "release Action2");
            // Tapping Action2 in Order dashes about 2 units along the aim. During the dash the
            // player is on layer 15 with one FullShield, and after 1.1 s it is back on
            // Host.Player.
            Assert.InRange(player.transform.position.x, -2.2f, -2f);
            Assert.Equal(15, player.gameObject.layer);
            Assert.Single(Object.FindObjectsOfType<FullShield>());
            Run("wait 1.1");
            Assert.Equal(Host.Player, player.gameObject.layer);
        }

        [Fact]
        public void HitsTakeHealthAndDeathLosesTheLevel()
        {
            PlayerEntity player = Play(2, GameEntity.State.Order);
            PlayerHealthSystem health = player.healthSystem;
            Slider slider = GameObject.Find("HealthBar").GetComponent<Slider>();
            NoAttackEnemy runner = Object.FindObjectOfType<NoAttackEnemy>();
            // Placing the contact enemy on the player destroys it within 0.05 s and costs 2 of the
            // player's 10 health.
            runner.transform.position = player.transform.position;
            Run("wait 0.05");
            Assert.True(runner == null);
            Assert.Equal(8, health.currentHealth);

            // Each 1.1 s wait outlasts the invincibility after a hit, as
            // InvincibilityHealCapAndPickUpText shows, so the next source can land its damage.
            Run("wait 1.1", "aim 1 0");
            // A bullet with no shooter still deals its 1 damage.
            EnemyBullet(null);
            Run("wait 0.4");
            Assert.Equal(7, health.currentHealth);

            Run("wait 1.1");
            GameObject explosion = Object.Instantiate(Prefabs.explosion, player.transform.position, Quaternion.identity);
            // A radius-3 explosion centred on the player deals 2, and the health bar slider
            // follows the new value.
            explosion.GetComponent<Explosion>().SetExplosion(new Explosion.ExplosionSettings { duration = 1, radius = 3, damage = 2, hitLayer = AbilityUtility.HitLayer.PlayerUnblocked }, null);
            Run("wait 0.1");
            Assert.Equal(5, health.currentHealth);
            Assert.Equal(5, slider.value);

            Run("wait 1.1");
            Laser.LaserSettings settings = Prefabs.LaserSettings(Host.Player, 10, 10, -1);
            settings.staticPosition = settings.useCustomDirection = true;
            // The beam starts 5 units right of the player and points back at it. A full second
            // inside it still costs only 1 health.
            GameObject laser = Object.Instantiate(Prefabs.playerLaser, player.transform.position + Vector3.right * 5, Quaternion.LookRotation(Vector3.left));
            laser.GetComponent<DirectionalLaser>().Initialize(settings, null);
            laser.GetComponent<DirectionalLaser>().Activate();
            Run("wait 1");
            Assert.Equal(4, health.currentHealth);

            Object.Destroy(laser);
            Run("wait 1.1");
            // Dealing the remaining 4 empties the bar and brings up the lose screen.
            health.DealDamage(4);
            Run("wait 0.1");
            Assert.Equal(0, slider.value);
            Assert.NotNull(GameObject.Find("LoseScreen"));
        }

        [Fact]
        public void PickUpsAreSpawnedCollectedAndUsed()
        {
            PlayerEntity player = Play(5, GameEntity.State.Chaos);
            PickUpSpawner spawner = PickUpSpawner.inst;
            Image image = GameObject.Find("PickUpImage").GetComponent<Image>();
            // Every spawn point starts filled. forcedPickUp fixes the kind spawned next, so the
            // respawn collected below must be a Laser.
            Assert.True(spawner.instances.All(p => p != null));
            spawner.forcedPickUp = PickUp.Laser;
            player.transform.position = spawner.spawnPositions[0];
            Run("wait 0.05");
            Assert.True(spawner.instances[0] == null);
            // The player is moved off the spawn point before the 5 s wait, so the respawned
            // pick-up is still there for Collect.
            player.transform.position = Vector3.up * 0.5f;
            Run("wait 5");
            Assert.Equal(PickUp.Laser, PickUpManager.inst.Collect(spawner.instances[0]));

            HealthSystem dummy = Dummy();
            foreach (PickUp pickUp in new[] { PickUp.Laser, PickUp.Shockwave, PickUp.AttackUp, PickUp.ShieldUp, PickUp.HealthUp })
            {
                // Each round places the player 3 units from the dummy along +z, and aim 0 -1
                // points it back at the dummy.
                player.transform.position = dummy.transform.position + Vector3.forward * 3;
                PickUpManager.inst.SpawnPickUp(player.transform.position, 1, pickUp);
                Run("aim 0 -1", "wait 0.05");
                Assert.Equal(pickUp.ToString(), image.sprite.name);
                int before = dummy.currentHealth;
                Run("press Action3", "wait 1");
                Assert.Equal("None", image.sprite.name);
                // Relies on PickUp's declared order. Laser and Shockwave must hurt the dummy,
                // while AttackUp, ShieldUp and HealthUp, which have larger values than Shockwave,
                // need not.
                Assert.True(pickUp > PickUp.Shockwave || dummy.currentHealth < before);
            }

            PlayerController controller = player.playerController;
            // AttackUp and ShieldUp from the loop leave both alternate stat flags set.
            Assert.True(controller.ability1UseAlternateAttackStats && controller.ability1UseAlternateShieldStats);
            Run("press Action1", "wait 0.5", "release Action1");
            // Holding Action1 for 0.5 s with the boosted stats fires 4 to 6 shots, counted from
            // the Shot clips played.
            Assert.InRange(AudioManager.instance.GetComponent<AudioSource>().playedClips.Count(c => c.name == "Shot"), 4, 6);

            player.healthSystem.currentHealth = 5;
            PickUpManager.inst.SpawnPickUp(player.transform.position, 1, PickUp.HealthUp);
            Run("wait 0.05", "press Action3");
            // HealthUp restores 1 health, raising 5 to 6.
            Assert.Equal(6, player.healthSystem.currentHealth);

            PickUpManager.inst.SpawnPickUp(player.transform.position, 1, PickUp.Laser);
            PickUpManager.inst.SpawnPickUp(Vector3.zero, 1, PickUp.Laser);
            Run("wait 0.05");
            // Together, Clear and ResetAll drop the held ability and both stat flags, and remove
            // every pick-up collider, including one under the player and one at the origin.
            PickUpManager.inst.Clear();
            player.pickUpController.ResetAll();
            Run("wait 0.05");
            Assert.Equal("None", image.sprite.name);
            Assert.False(controller.ability1UseAlternateAttackStats || controller.ability1UseAlternateShieldStats);
            Assert.DoesNotContain(Object.FindObjectsOfType<Collider>(), c => c.name.StartsWith("PickUp"));
        }

        [Fact]
        public void CooldownBoundsAndMissingPickUpStopTheActions()
        {
            PlayerEntity player = Play(5, GameEntity.State.Chaos);
            Run("aim 0 -1", "press Action1", "wait 0.05", "release Action1", "press Action1", "wait 0.05", "release Action1");
            // The second tap, 0.05 s after the first, falls inside the Action1 cooldown, so only
            // one bullet exists.
            Assert.Single(Object.FindObjectsOfType<BasicBullet>());

            int changes = 0;
            player.pickUpController.PickUpChanged += (_, _) => changes++;
            // Using Action3 with nothing held raises no PickUpChanged event.
            Run("press Action3", "wait 0.05");
            Assert.Equal(0, changes);

            StateManager.inst.Reset(GameEntity.State.Order);
            player.transform.position = new Vector3(18, 0.5f, 0);
            Run("wait 0.1", "aim 1 0", "press Action2", "wait 1.2", "release Action2");
            // Starting at x 18, the dash must end between x 19.5 and 20 rather than carrying on
            // past that edge.
            Assert.InRange(player.transform.position.x, 19.5f, 20f);
        }

        [Fact]
        public void InvincibilityHealCapAndPickUpText()
        {
            PlayerEntity player = Play(5, GameEntity.State.Order);
            PlayerHealthSystem health = player.healthSystem;
            health.DealDamage(2);
            // The second hit lands inside the invincibility window and is ignored, so health goes
            // from 10 to 8, not 6.
            health.DealDamage(2);
            Assert.Equal(8, health.currentHealth);
            Run("wait 1.1");
            health.DealDamage(2);
            Assert.Equal(6, health.currentHealth);

            health.Heal(7);
            // Healing 7 from 6 stops at 10.
            Assert.Equal(10, health.currentHealth);
            Assert.Equal(10, GameObject.Find("HealthBar").GetComponent<Slider>().value);

            GameObject hud = GameObject.Find("PlayerUI");
            hud.GetComponent<PlayerUIHandler>().UpdatePickUpText(PickUp.ShieldUp);
            // The HUD text is a fixed prefix followed by the enum name.
            Assert.Equal("Current pick-up ability: ShieldUp", hud.transform.Find("PickUpText").GetComponent<TextMeshProUGUI>().text);
        }
    }
}
