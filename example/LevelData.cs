// The host's level assets, built in code: 0 the tutorial, 1 ordinary waves, 2 Boss 1, 3 Boss 2 with its pillars, 4 training.
using System.Collections.Generic;
using System.Linq;
using Levels;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Each Build call creates new Level, Wave and Pack objects, so its callers never share them.
    /// </summary>
    public static class LevelData
    {
        /// <summary>
        /// Every pack gets an enemy size of 2 by 1 by 2, and only the z part of its offset can be
        /// chosen; direction 0 and Line movement are the defaults.
        /// </summary>
        private static Pack Pack(Transform prefab, Pack.SpawningPattern pattern, int size, int direction = 0,
            MovementPattern movement = MovementPattern.Line, float offsetZ = 0)
        {
            return new Pack
            {
                prefab = prefab, spawningPattern = pattern, packSize = size, direction = direction, movementPattern = movement,
                enemySize = new Vector3(2, 1, 2), packOffset = new Vector3(0, 0, offsetZ)
            };
        }

        /// <summary>
        /// The params array is copied into the wave's list, so a wave may hold one pack or several.
        /// </summary>
        private static Wave Wave(params Pack[] packs)
        {
            return new Wave { packs = packs.ToList() };
        }

        public static List<Level> Build()
        {
            Level tutorial = new Level { waveDelay = 1 };
            for (int i = 0; i < 7; i++)
            {
                // In an expression the simple name Pack binds to the helper method above, so the
                // enum is reached through Levels.Pack. The direction (i % 4) * 2 cycles 0, 2, 4, 6
                // over the seven waves; for example, i = 5 gives 1 * 2 = 2.
                tutorial.waves.Add(Wave(Pack(Prefabs.runner, Levels.Pack.SpawningPattern.box, 2, (i % 4) * 2)));
            }

            Level waves = new Level { waveDelay = 2 };
            waves.waves.Add(Wave(Pack(Prefabs.runner, Levels.Pack.SpawningPattern.box, 2),
                Pack(Prefabs.bulletShieldEnemy, Levels.Pack.SpawningPattern.box, 1, 4)));
            waves.waves.Add(Wave(Pack(Prefabs.runner, Levels.Pack.SpawningPattern.rectangle, 3, 2),
                Pack(Prefabs.laserEnemy, Levels.Pack.SpawningPattern.box, 1, 6)));
            waves.waves.Add(Wave(Pack(Prefabs.runner, Levels.Pack.SpawningPattern.sphere, 4),
                Pack(Prefabs.runner, Levels.Pack.SpawningPattern.circle, 4, 4)));
            // Index 2 is the third wave added, the sphere and circle runners, so inserting a wave
            // above this line moves the flag onto a different wave.
            waves.waves[2].spawnIfNotClear = true;
            waves.waves.Add(Wave(Pack(Prefabs.runner, Levels.Pack.SpawningPattern.cross, 3, 1),
                Pack(Prefabs.runner, Levels.Pack.SpawningPattern.twolines, 4, 7)));

            // Neither boss level sets waveDelay, so both keep the Level default.
            Level boss1 = new Level();
            // The named argument skips direction, which stays 0.
            boss1.waves.Add(Wave(Pack(Prefabs.boss1, Levels.Pack.SpawningPattern.box, 1, movement: MovementPattern.Boss_Shotgun)));

            Level boss2 = new Level();
            // One pillar per arena corner, at x and z of plus or minus 10 and a height of 0.5.
            foreach (Vector3 p in new[] { new Vector3(-10, 0.5f, 10), new Vector3(10, 0.5f, 10), new Vector3(10, 0.5f, -10), new Vector3(-10, 0.5f, -10) })
            {
                boss2.levelObjects.Add(new LevelObject { levelObjectPrefab = Prefabs.pillar, position = p });
            }

            boss2.waves.Add(Wave(Pack(Prefabs.boss2, Levels.Pack.SpawningPattern.box, 1, movement: MovementPattern.Boss_Lasers)));

            Level training = new Level();
            // The dummy's pack is moved to z = -10; every other pack keeps a zero offset.
            training.waves.Add(Wave(Pack(Prefabs.dummy, Levels.Pack.SpawningPattern.box, 1, offsetZ: -10)));

            // This order fixes the level indices: BuildUI sets tutorialLevelIndex to 0, and the
            // menu makes one button per entry.
            return new List<Level> { tutorial, waves, boss1, boss2, training };
        }
    }
}
