// The host's prefabs, built in code from the game's classes: each with what its scripts look up (tags, layers, children by name, colliders).
// Art is left out: renderers and effects are blank placeholders.
using System.Collections.Generic;
using Game;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Effects;
using Game.Enemies;
using Game.Enemies.Movement;
using Game.Enemies.Types;
using Game.Enemies.Types.Bosses.Boss2;
using Game.Testing;
using Game.Utilities;
using Levels;
using UnityEngine;
using UnityEngine.VFX;
using VolumetricLines;
using static Example.Host;

namespace Example
{
    /// <summary>
    /// Build fills these fields. LevelData and LevelScene read them while building, so Build has to
    /// run before either one.
    /// </summary>
    public static class Prefabs
    {
        public static Transform floorTile;
        public static GameObject bullet;
        public static GameObject basicShield;
        public static GameObject fullShield;
        public static GameObject explosion;
        public static GameObject shockwave;
        public static GameObject playerLaser;
        public static VisualEffect laserHit;
        public static VolumetricLineBehavior laserBounce;
        public static Transform pickUp;
        public static Transform runner;
        public static Transform bulletShieldEnemy;
        public static Transform laserEnemy;
        public static Transform dummy;
        public static Transform boss1;
        public static Transform boss2;
        public static Transform pillar;

        /// <summary>
        /// The clips are made once, when the class is first used, and every prefab that uses them
        /// shares them.
        /// </summary>
        public static readonly AudioClip shotSound = new AudioClip { name = "Shot" };
        public static readonly AudioClip explosionSound = new AudioClip { name = "Explosion" };
        public static readonly AudioClip parrySound = new AudioClip { name = "Parry" };

        public static void Build()
        {
            // floorTile is the first field Build assigns, so once it is set, every later call
            // returns at once and the prefabs are built only once.
            if (floorTile != null)
            {
                return;
            }

            // The flag is raised for the whole build and lowered again at its end.
            Engine.BuildingPrefabs = true;

            GameObject tile = Make("FloorTile");
            tile.AddComponent<Renderer>();
            floorTile = tile.AddComponent<FloorTile>().transform;

            // The bullet is tagged Parry and has a trigger sphere of radius 0.25.
            bullet = Make("Bullet", tag: "Parry");
            Set(bullet.AddComponent<BasicBullet>(), "clip", shotSound);
            bullet.AddComponent<Rigidbody>();
            Trigger<SphereCollider>(bullet).radius = 0.25f;
            bullet.AddComponent<Renderer>();

            basicShield = Make("BasicShield");
            basicShield.AddComponent<BasicShield>();
            // The collider lives on a child named ShieldCollider, not on the shield root.
            GameObject shieldCollider = Make("ShieldCollider", basicShield.transform, "Shield");
            Trigger<BoxCollider>(shieldCollider).size = new Vector3(2, 1, 0.5f);
            Set(shieldCollider.AddComponent<ParrySound>(), "clip", parrySound);
            shieldCollider.AddComponent<Renderer>();

            fullShield = Make("FullShield", tag: "SpecialShield");
            fullShield.AddComponent<FullShield>();
            Trigger<SphereCollider>(fullShield);
            fullShield.AddComponent<Renderer>();

            explosion = Make("Explosion");
            GameObject explosionEffect = Make("ExplosionEffect", explosion.transform);
            // The inner Set's result is the target of the outer Set, so one line sets both the
            // explosion's sound and its effect.
            Set(Set(explosion.AddComponent<Explosion>(), "explosionSound", explosionSound), "explosionEffect", explosionEffect.AddComponent<ParticleSystem>());
            Trigger<SphereCollider>(explosion);

            // The layer number is the HitLayer enum value cast to int.
            shockwave = Make("Shockwave", layer: (int)AbilityUtility.HitLayer.EnemyUnblocked);
            // The player's shockwave is destroyed when it finishes; the pillar's own copy below
            // passes false.
            Shockwave(shockwave, true);

            // laserHit and laserBounce must exist before any Laser call, because Laser copies
            // whatever these fields hold at that moment into each laser.
            laserHit = Make("LaserHit").AddComponent<VisualEffect>();
            laserBounce = Line(Make("LaserBounce"));
            playerLaser = Make("PlayerLaser");
            Laser<DirectionalLaser>(playerLaser);

            // Pick-ups go on the PickUps layer with a trigger radius of 0.75.
            GameObject pick = Make("PickUp", layer: PickUps);
            Trigger<SphereCollider>(pick).radius = 0.75f;
            pick.AddComponent<Renderer>();
            pickUp = pick.transform;

            // The runner has 3 health and speed 3.
            runner = Enemy<NoAttackEnemy>("Runner", 3, 3f).transform;

            // This enemy has 5 health and speed 2. Its settings point at bullet and basicShield,
            // so those prefabs have to be built before it.
            GameObject bse = Enemy<BulletShieldEnemy>("BulletShieldEnemy", 5, 2f);
            BulletShieldEnemy bs = bse.GetComponent<BulletShieldEnemy>();
            Set(bs, "bulletInstantiate", new AbilityUtility.InstantiateSettings { distanceToShooter = 1f, prefab = bullet });
            Set(bs, "bulletSettings", new BasicBullet.BulletSettings { speed = 8, damage = 1, hitLayer = AbilityUtility.HitLayer.PlayerBlocked });
            Set(bs, "shieldInstantiate", new AbilityUtility.InstantiateSettings { distanceToShooter = 1.2f, prefab = basicShield });
            Set(bs, "shieldSettings", new BasicShield.ShieldSettings { distance = 1.2f });
            bulletShieldEnemy = bse.transform;

            laserEnemy = LaserEnemy().transform;

            // The dummy has 20 health and speed 0, and it takes DummyHealthSystem in place of the
            // default health component.
            GameObject dummyGo = Enemy<TrainingDummy>("TrainingDummy", 20, 0f, typeof(DummyHealthSystem));
            dummyGo.GetComponent<DummyHealthSystem>().deathFX = Make("DeathFX", dummyGo.transform).AddComponent<VisualEffect>();
            dummy = dummyGo.transform;

            // Boss1 comes after runner because Adds reads runner while Boss1 is being built.
            boss1 = Boss1().transform;
            pillar = Pillar().transform;
            boss2 = Boss2().transform;

            Engine.BuildingPrefabs = false;
        }

        #region Parts

        /// <summary>
        /// Every shockwave has scale 6, duration 0.5 and damage 2, with a capsule trigger whose
        /// radius starts at 0.
        /// </summary>
        private static void Shockwave(GameObject go, bool destroyOnFinish)
        {
            Shockwave sw = go.AddComponent<Shockwave>();
            sw.scale = 6;
            sw.duration = 0.5f;
            sw.damage = 2;
            sw.destroyOnFinish = destroyOnFinish;
            sw.ps = go.AddComponent<ParticleSystem>();
            Trigger<CapsuleCollider>(go).radius = 0;
        }

        private static VolumetricLineBehavior Line(GameObject go)
        {
            go.AddComponent<Renderer>();
            return go.AddComponent<VolumetricLineBehavior>();
        }

        /// <summary>
        /// Each laser gets its own Line child but shares the hit and bounce prefabs.
        /// </summary>
        private static T Laser<T>(GameObject go) where T : Laser
        {
            T laser = go.AddComponent<T>();
            laser.laserLineEffect = Line(Make("Line", go.transform));
            laser.laserHitEffectPrefab = laserHit;
            laser.laserBounceEffectPrefab = laserBounce;
            return laser;
        }

        /// <summary>
        /// The target layer index becomes a one-bit mask; for example, layer 8 gives 1 &lt;&lt; 8 =
        /// 256. Width and the phase durations of 0.5, 2 and 0.3 are the same for every caller.
        /// </summary>
        public static Laser.LaserSettings LaserSettings(int targetLayer, float dps, float length, float downtime)
        {
            return new Laser.LaserSettings
            {
                targetLayers = 1 << targetLayer, dps = dps, width = 0.5f, length = length,
                buildupDuration = 0.5f, mainDuration = 2f, decayDuration = 0.3f, downtimeDuration = downtime
            };
        }

        /// <summary> An enemy: tagged Enemy on the enemy layer, with health, rigidbody, trigger collider, renderer and death effect. </summary>
        private static GameObject Enemy<T>(string name, int health, float speed, System.Type healthType = null) where T : EnemyEntity
        {
            GameObject go = Make(name, tag: "Enemy", layer: Host.Enemy);
            HealthSystem hs = (HealthSystem)go.AddComponent(healthType ?? typeof(HealthSystem));
            // Health starts full.
            hs.maxHealth = hs.currentHealth = health;
            go.AddComponent<Rigidbody>();
            Trigger<BoxCollider>(go);
            go.AddComponent<Renderer>();
            // Only speed is set on the movement parameters.
            go.AddComponent<T>().parameters = new MovementParameters { speed = speed };
            // The death effect lives on a child named OnDeathEffect.
            Make("OnDeathEffect", go.transform).AddComponent<ParticleSystem>();
            return go;
        }

        private static GameObject LaserEnemy()
        {
            // The laser enemy has 6 health and speed 1.5.
            GameObject go = Enemy<LaserEnemy>("LaserEnemy", 6, 1.5f);
            LaserEnemy le = go.GetComponent<LaserEnemy>();
            Laser.LaserSettings settings = LaserSettings(Player, 4, 12, 1.5f);
            // Each LaserSettings call returns a new object, so this wider beam of 1.5 changes only
            // this enemy's laser.
            settings.width = 1.5f;
            Set(Set(le, "laserSettings", settings), "noChaosMovement", true);
            le.orderModel = Make("OrderModel", go.transform).transform;
            le.chaosHolder = Make("ChaosHolder", go.transform).transform;
            le.chaosCore = Make("ChaosCore", le.chaosHolder).AddComponent<Light>();
            le.chaosParts = new List<LocalMover>();
            // There are two chaos parts, 0.5 to the left and right of the holder.
            foreach (Vector3 p in new[] { Vector3.left * 0.5f, Vector3.right * 0.5f })
            {
                GameObject part = Make("Part", le.chaosHolder);
                part.transform.localPosition = p;
                le.chaosParts.Add(part.AddComponent<LocalMover>());
            }

            le.laserMarker = Marker(go.transform);
            // The MarkedLaser child sits beside the ground marker made just above it.
            le.laser = Laser<MarkedLaser>(Make("MarkedLaser", go.transform));
            return go;
        }

        /// <summary>
        /// The X marker and the Z holder start inactive. Both Z markers are children of the holder,
        /// so they show only while it is active.
        /// </summary>
        private static GroundMarker Marker(Transform parent)
        {
            GameObject go = Make("GroundMarker", parent);
            GroundMarker gm = go.AddComponent<GroundMarker>();
            gm.markerX = Make("MarkerX", go.transform, active: false).transform;
            gm.markerZHolder = Make("MarkerZHolder", go.transform, active: false).transform;
            gm.markerZ1 = Make("MarkerZ1", gm.markerZHolder).transform;
            gm.markerZ2 = Make("MarkerZ2", gm.markerZHolder).transform;
            return gm;
        }

        /// <summary>
        /// Each add is a pack of two runners placed 3 behind on z. The pack reads runner when it is
        /// called, so runner has to be built by then.
        /// </summary>
        private static Pack Adds(int direction)
        {
            return new Pack { packSize = 2, enemySize = new Vector3(2, 1, 2), packOffset = new Vector3(0, 0, -3), direction = direction, prefab = runner };
        }

        private static GameObject Boss1()
        {
            // Boss1 has 60 health and speed 3, and its collider is widened to 3 by 1 by 3.
            GameObject go = Enemy<BossEnemy>("Boss1", 60, 3f);
            BossEnemy boss = go.GetComponent<BossEnemy>();
            go.GetComponent<BoxCollider>().size = new Vector3(3, 1, 3);
            Set(go.AddComponent<Boss1Movement>(), "_anchorPosition", new Vector3(0, 0, 10));
            boss.shieldInstantiate = new AbilityUtility.InstantiateSettings { prefab = fullShield };
            boss.shieldSettings = new FullShield.ShieldSettings { radius = 5, activeTime = 10 };
            // The Order adds come from direction 0 and the Chaos adds from direction 4.
            Set(boss, "_addsPackOrder", Adds(0));
            Set(boss, "_addsPackChaos", Adds(4));
            Set(boss, "bulletInstantiate", new AbilityUtility.InstantiateSettings { distanceToShooter = 2.5f, prefab = bullet });
            Set(boss, "bulletSettings", new BasicBullet.BulletSettings { speed = 6, damage = 1, hitLayer = AbilityUtility.HitLayer.PlayerBlocked });
            boss.center = Make("Center", go.transform).transform;
            boss.center.gameObject.AddComponent<Renderer>();
            boss.attackRotor = Make("AttackRotor", go.transform).transform;
            GameObject visualiser = Make("MoreAttacksVisualizer", go.transform);
            boss.moreAttacksVisualizer = visualiser.AddComponent<ParticleSystem>();
            visualiser.AddComponent<ParticleSystemRenderer>();
            Make("CoreLightning", go.transform).AddComponent<VisualEffect>();
            return go;
        }

        /// <summary>
        /// The pillar has 20 health and speed 0, a kinematic body, and a 2 by 2 by 2 collider.
        /// </summary>
        private static GameObject Pillar()
        {
            GameObject go = Enemy<BossPillar>("BossPillar", 20, 0f);
            go.GetComponent<Rigidbody>().isKinematic = true;
            go.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            BossPillar bp = go.GetComponent<BossPillar>();
            bp.unfracturedBlock = Make("Block", go.transform).transform;
            bp.rotAnchor = Make("RotAnchor", go.transform, active: false).transform;
            // Both fracture cells are children of the inactive rotation anchor.
            bp.fractureCells = new List<Transform> { Make("Cell", bp.rotAnchor).transform, Make("Cell", bp.rotAnchor).transform };
            bp.shatteredRemnants = Make("Remnants", go.transform, active: false).transform;
            bp.core = Make("Core", go.transform, active: false).transform;
            bp.core.gameObject.AddComponent<Renderer>();
            Make("CoreLight", bp.core).AddComponent<Light>();
            bp.shatterEffect = Make("ShatterEffect", go.transform).AddComponent<ParticleSystem>();
            // The pillar's laser does 5 dps over length 10 with a downtime of 0.5, and uses a
            // static position and a custom direction.
            bp.laserSettings = LaserSettings(Player, 5, 10, 0.5f);
            bp.laserSettings.staticPosition = bp.laserSettings.useCustomDirection = true;
            bp.laser = Laser<DirectionalLaser>(Make("PillarLaser", go.transform));
            bp.laserMarker = Marker(go.transform);
            // The shockwave is a child on the PlayerUnblocked layer value. It is kept after it
            // finishes, because the pillar holds a reference to it.
            GameObject wave = Make("PillarShockwave", go.transform, layer: (int)AbilityUtility.HitLayer.PlayerUnblocked);
            Shockwave(wave, false);
            bp.shockwave = wave.GetComponent<Shockwave>();
            return go;
        }

        private static GameObject Boss2()
        {
            // Boss2 has 80 health and speed 4, with a kinematic body.
            GameObject go = Enemy<Boss2Enemy>("Boss2", 80, 4f);
            go.GetComponent<Rigidbody>().isKinematic = true;
            go.GetComponent<BoxCollider>().size = new Vector3(3, 1, 3);
            Boss2Enemy boss = go.GetComponent<Boss2Enemy>();
            go.AddComponent<Boss2Movement>();
            // The two settings are separate objects: the centre beam does 6 dps and the side beams
            // 4, both with length 30.
            boss.laserSettingsCenter = LaserSettings(Player, 6, 30, 0.5f);
            boss.laserSettingsSide = LaserSettings(Player, 4, 30, 0.5f);
            // Assigning a field of a foreach variable compiles only for a reference type, so this
            // loop changes the very objects the boss holds.
            foreach (Laser.LaserSettings s in new[] { boss.laserSettingsCenter, boss.laserSettingsSide })
            {
                s.useCustomDirection = true;
            }

            boss.laserCenter = Laser<DirectionalLaser>(Make("LaserCenter", go.transform));
            boss.laserLeft = Laser<DirectionalLaser>(Make("LaserLeft", go.transform));
            boss.laserRight = Laser<DirectionalLaser>(Make("LaserRight", go.transform));
            boss.coreOuterRing = Make("CoreOuterRing", go.transform).transform;
            boss.coreMediumRing = Make("CoreMediumRing", go.transform).transform;
            boss.coreInnerRing = Make("CoreInnerRing", go.transform).transform;
            // The medium ring's y value has the opposite sign of the other two rings.
            boss.coreOuterRingSpeed = new Vector3(0, 30, 0);
            boss.coreMediumRingSpeed = new Vector3(0, -45, 0);
            boss.coreInnerRingSpeed = new Vector3(0, 60, 0);
            boss.shutterL = Make("ShutterL", go.transform).transform;
            boss.shutterR = Make("ShutterR", go.transform).transform;
            boss.shutterC = Make("ShutterC", go.transform).transform;
            boss.centerCover = Make("CenterCover", go.transform).transform;
            boss.centerCover.gameObject.AddComponent<Renderer>();
            boss.center = Make("Center", go.transform).transform;
            boss.centerOnDeath = Make("CenterOnDeath", go.transform).AddComponent<VisualEffect>();
            return go;
        }

        #endregion
    }
}
