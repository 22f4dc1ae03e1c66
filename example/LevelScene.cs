// The host's level scene (build index 1), built in code from the game's classes and wired as the scene file would wire it.
using System.Collections.Generic;
using DefaultNamespace;
using Game;
using Game.Abilities;
using Game.Player;
using Game.Testing;
using Game.Util.Colors;
using Levels;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static Example.Host;

namespace Example
{
    /// <summary>
    /// Build adds the camera, the arena triggers and the managers, then calls BuildPlayer and
    /// BuildUI, and adds LevelManager and StateManager last.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>
        /// The floor is FloorTiles by FloorTiles tiles of TileSize each, so 20 * 2 = 40 units
        /// across. Build sizes both the floor and the trigger boxes from this product, which keeps
        /// them matched.
        /// </summary>
        public const int FloorTiles = 20;
        public const float TileSize = 2;

        /// <summary>
        /// The bracketed tokens are kept exactly as written. BuildUI turns each string into one
        /// text object, in this order.
        /// </summary>
        public static readonly string[] TutorialTexts =
        {
            "Move with [key_movement] and aim with [key_rotation].",
            "In Chaos, [key_fire0] shoots. Survive the waves!",
            "In Order, [key_fire0] raises a shield that parries bullets.",
            "Hold [key_fire1] to charge: an explosion in Chaos, a dash in Order.",
            "Pick-ups are used with [key_fire2]. Pause with [key_pause]. Now watch the world change!",
            "The last wave. Good luck!"
        };

        /// <summary> A transition map: a gradient across the arena, along x or along z. </summary>
        public static Texture2D TransitionMap(bool alongX)
        {
            // This is a 16 by 16 texture with one pixel per grid step.
            Texture2D tex = new Texture2D(16, 16);
            for (int x = 0; x < 16; x++)
            {
                for (int y = 0; y < 16; y++)
                {
                    // Dividing by 15 maps the first pixel to 0 and the last to 1; for example, x =
                    // 7 gives about 0.467. Red and green both carry this value and blue stays 0.
                    float r = (alongX ? x : y) / 15f;
                    tex.SetPixel(x, y, new Color(r, r, 0));
                }
            }

            return tex;
        }

        /// <summary>
        /// This makes a trigger box that is 10 high with a square footprint of the given size.
        /// </summary>
        private static BoxCollider Box(string name, string tag, int layer, float size)
        {
            BoxCollider box = Trigger<BoxCollider>(Make(name, tag: tag, layer: layer));
            box.size = new Vector3(size, 10, size);
            return box;
        }

        public static void Build()
        {
            // 20 tiles * 2 = 40.
            float arena = FloorTiles * TileSize;

            GameObject camera = Make("Main Camera", tag: "MainCamera");
            camera.AddComponent<Camera>();
            // The camera sits 30 above the origin, and the 90 degree turn about x points it
            // straight down at the floor.
            camera.transform.position = new Vector3(0, 30, 0);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);

            // Bounds is 40 wide and is passed on to the player as its boundsCollider. ExtraBounds
            // is 40 + 4 = 44, leaving 2 extra per side, and DeathZone is 40 * 2 + 10 = 90.
            BoxCollider bounds = Box("Bounds", "Bounds", Arena, arena);
            Box("ExtraBounds", "ExtraBounds", Host.ExtraBounds, arena + 4);
            Box("DeathZone", "DeathZone", Arena, arena * 2 + 10);

            Make("GamePause").AddComponent<GamePause>();
            GameObject audio = Make("AudioManager");
            audio.AddComponent<AudioSource>();
            audio.AddComponent<AudioManager>();
            ColorManager colors = Make("ColorManager").AddComponent<ColorManager>();
            // The field names are passed as strings, so the compiler cannot check them against the
            // component.
            Set(colors, "specialColors", new List<Color> { Color.magenta, Color.cyan });
            Set(colors, "complementaryColors", new List<Color> { Color.green });
            Set(Make("PickUpManager").AddComponent<PickUpManager>(), "pickUpPrefab", Prefabs.pickUp);
            PickUpSpawner spawner = Make("PickUpSpawner").AddComponent<PickUpSpawner>();
            spawner.spawnDelay = 5;
            // Pick-ups appear at two points, mirrored on x at z = -8.
            spawner.spawnPositions = new List<Vector3> { new Vector3(-8, 0.5f, -8), new Vector3(8, 0.5f, -8) };

            BuildPlayer(bounds);
            BuildUI();

            LevelManager levelManager = Make("LevelManager").AddComponent<LevelManager>();
            levelManager.floorTilePrefab = Prefabs.floorTile;
            levelManager.floorSize = new Vector2Int(FloorTiles, FloorTiles);
            levelManager.floorTileSize = new Vector2(TileSize, TileSize);
            // This list comes from a separate LevelData.Build call, so it is not the list the
            // menu's LevelInfoHolder holds.
            levelManager.levels = LevelData.Build();
            levelManager.enrageThreshold = 0.25f;

            StateManager stateManager = Make("StateManager").AddComponent<StateManager>();
            // The main map runs its gradient along x and the alternate map along z.
            Set(stateManager, "_transitionTex", TransitionMap(true));
            Set(stateManager, "_alternateTransitionTex", TransitionMap(false));
        }

        private static void BuildPlayer(Collider bounds)
        {
            // The player starts at a height of 0.5, the same height as the pick-up spawn points.
            GameObject player = Make("Player", tag: "Player", layer: Player);
            player.transform.position = Vector3.up * 0.5f;
            player.AddComponent<Rigidbody>();
            Trigger<CapsuleCollider>(player);
            player.AddComponent<Renderer>();
            // The marker starts inactive, just below the player's centre.
            GameObject marker = Make("Marker", player.transform, active: false);
            marker.transform.localPosition = new Vector3(0, -0.4f, 0);
            GameObject directionMarker = Make("DirectionMarker", player.transform);
            directionMarker.AddComponent<Renderer>();

            PlayerHealthSystem health = player.AddComponent<PlayerHealthSystem>();
            // The chained assignment sets both the maximum and the starting health to 10.
            health.maxHealth = health.currentHealth = 10;
            Set(health, "invincibilityTime", 1f);

            PickUpController pickUps = player.AddComponent<PickUpController>();
            Set(pickUps, "laserPrefab", Prefabs.playerLaser);
            // The laser's mask is 1 << Enemy, with dps 10 and length 20; a downtime of -1 is
            // passed through unchanged.
            Set(pickUps, "laserSettings", Prefabs.LaserSettings(Enemy, 10, 20, -1));
            Set(pickUps, "shockwavePrefab", Prefabs.shockwave);

            PlayerController controller = player.AddComponent<PlayerController>();
            Set(controller, "moveSpeed", 6f);
            // Each pair names a field inside ability1 and gives the value for it. The bullet and
            // shield prefabs come from Prefabs, so Prefabs.Build must already have run.
            Fill(controller, "ability1",
                ("bulletCooldown", 0.25f), ("shieldCooldown", 1f),
                ("bulletInstantiate", new AbilityUtility.InstantiateSettings { distanceToShooter = 1, prefab = Prefabs.bullet }),
                ("bulletSettings", new BasicBullet.BulletSettings { speed = 20, damage = 1, hitLayer = AbilityUtility.HitLayer.EnemyBlocked }),
                ("shieldInstantiate", new AbilityUtility.InstantiateSettings { distanceToShooter = 1.2f, prefab = Prefabs.basicShield }),
                ("shieldSettings", new BasicShield.ShieldSettings { distance = 1.2f, activeTime = 0.75f }));
            // ability2 is filled the same way, with charge distances running from 2 to 8.
            Fill(controller, "ability2",
                ("cooldown", 2f), ("slowdown", 0.5f), ("minDistance", 2f), ("maxDistance", 8f), ("chargeSpeed", 6f),
                ("explosionInstantiate", new AbilityUtility.InstantiateSettings { prefab = Prefabs.explosion }),
                ("explosionSettings", new Explosion.ExplosionSettings { duration = 1, radius = 3, damage = 3, hitLayer = AbilityUtility.HitLayer.EnemyUnblocked }),
                ("shieldInstantiate", new AbilityUtility.InstantiateSettings { prefab = Prefabs.fullShield }),
                ("shieldSettings", new FullShield.ShieldSettings { radius = 2, activeTime = 1 }));
            // This shield lasts 2 instead of the 0.75 set in ability1, and adds a 90 degree
            // rotation every 0.5.
            Set(controller, "alternateShieldSetting", new BasicShield.ShieldSettings { distance = 1.2f, activeTime = 2f, rotationDegree = 90, rotationTimer = 0.5f });
            Set(controller, "marker", marker);
            Set(controller, "directionMarker", directionMarker);
            // The cursor texture is a blank 32 by 32.
            Set(controller, "cursorTexture", new Texture2D(32, 32));
            Set(controller, "boundsCollider", bounds);

            // PlayerEntity is added after every other player component is in place.
            player.AddComponent<PlayerEntity>();
        }

        /// <summary>
        /// The cast holds because Screen always creates its object with a RectTransform. New panels
        /// start inactive unless active is passed.
        /// </summary>
        private static RectTransform Panel(string name, Transform parent, bool active = false)
        {
            return (RectTransform)MenuScene.Screen(name, parent, active).transform;
        }

        private static void BuildUI()
        {
            // The canvas is created active with no parent, so it sits at the scene root.
            Transform canvas = MenuScene.Screen("Canvas", null, true).transform;
            GameObject ui = Make("IngameUI", canvas);
            IngameUIHandler handler = ui.AddComponent<IngameUIHandler>();
            handler.endScreen = Panel("EndScreen", canvas);
            // The victory and lose screens are children of the end screen. Each one only shows
            // while the end screen is active as well.
            handler.victoryScreen = Panel("VictoryScreen", handler.endScreen);
            handler.loseScreen = Panel("LoseScreen", handler.endScreen);
            // The Retry and MainMenu buttons are not kept. Only NextLevel is stored, as
            // handler.nextLevelButton.
            MenuScene.Button("Retry", handler.endScreen, handler.Retry);
            handler.nextLevelButton = (RectTransform)MenuScene.Button("NextLevel", handler.endScreen, handler.StartNextLevel).transform;
            MenuScene.Button("MainMenu", handler.endScreen, handler.ReturnToMainMenu);
            handler.victorySound = new AudioClip { name = "Victory" };
            handler.loseSound = new AudioClip { name = "Defeat" };
            // This must equal the tutorial's index in LevelData.Build, which is 0.
            handler.tutorialLevelIndex = 0;
            handler.dialogueHolder = Panel("DialogueHolder", canvas);
            handler.tutorialDialogueHolder = Panel("TutorialDialogueHolder", handler.dialogueHolder);
            handler.tutorialDialogueTexts = new List<TextMeshProUGUI>();
            // Each tutorial string gets its own inactive panel holding the text.
            foreach (string text in TutorialTexts)
            {
                TextMeshProUGUI tmp = Panel("TutorialText", handler.tutorialDialogueHolder).gameObject.AddComponent<TextMeshProUGUI>();
                tmp.text = text;
                handler.tutorialDialogueTexts.Add(tmp);
            }

            MenuScene.Button("CloseDialogue", handler.tutorialDialogueHolder, handler.CloseTutorialDialogue);

            GameObject hud = Make("PlayerUI", canvas);
            PlayerUIHandler playerUI = hud.AddComponent<PlayerUIHandler>();
            // The HUD panels are created active, unlike the dialogue panels.
            Set(playerUI, "healthSlider", Panel("HealthBar", hud.transform, true).gameObject.AddComponent<Slider>());
            Set(playerUI, "pickUpImage", Panel("PickUpImage", hud.transform, true).gameObject.AddComponent<Image>());
            Sprite[] sprites = new Sprite[6];
            for (int i = 0; i < sprites.Length; i++)
            {
                // Casting 0 to 5 to PickUp names each sprite after the matching enum member. A
                // value with no member prints as its number.
                sprites[i] = new Sprite { name = ((PickUp)i).ToString() };
            }

            Set(playerUI, "pickUpSprites", sprites);
            Set(playerUI, "pickupAbilityText", Panel("PickUpText", hud.transform, true).gameObject.AddComponent<TextMeshProUGUI>());
            Set(playerUI, "radialSliderCooldown1", Panel("Cooldown1", hud.transform, true).gameObject.AddComponent<Image>());
            Set(playerUI, "radialSliderCooldown2", Panel("Cooldown2", hud.transform, true).gameObject.AddComponent<Image>());

            // The progress bar is created active, directly under the canvas.
            GameObject progress = Panel("ProgressBar", canvas, true).gameObject;
            progress.AddComponent<Slider>();
            progress.AddComponent<ProgressBarUI>();
        }
    }
}
