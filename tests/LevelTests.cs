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
using Game.Utilities;
using Levels;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class LevelTests
    {
        private static LevelManager Open(int level, params string[] before)
        {
            Host.Start();
            foreach (string line in before.Concat(new[] { "click LevelSelection", "click Level" + (level + 1), "click Play", "wait 0.1" }))
            {
                Session.Execute(line);
            }

            return LevelManager.inst;
        }

        private static void Kill(IEnumerable<EnemyEntity> enemies)
        {
            foreach (EnemyEntity e in enemies.Where(e => e).ToList())
            {
                e.GetComponent<HealthSystem>().DealDamage(999);
            }
        }

        private static int Alive => LevelManager.inst.enemyInstances.Count(e => e);

        private static bool Shown(string name) => GameObject.Find(name) != null;

        private static string Sound => AudioManager.instance.GetComponent<AudioSource>().lastClip?.name;

        [Fact]
        public void LevelStartLaysTheFloorPlacesObjectsCountsTotalsAndSpawnsWaveZero()
        {
            LevelManager lm = Open(3);
            Assert.Same(LevelInfoHolder.instance.levels, lm.levels);
            Assert.Equal(400, lm.floorTiles.Count);
            Assert.Equal(new Vector3(-20, 0, -20), lm.floorTiles[0].transform.position);
            Assert.Equal(new Vector3(2, 1, 2), lm.floorTiles[0].transform.localScale);
            Assert.Equal(lm.levels[3].levelObjects.Select(o => o.position), lm.levelObjectInstances.Select(t => t.position));
            Assert.Equal(5, lm.totalEnemyCount);
            Assert.Equal(80 + Prefabs.boss2.GetComponent<HealthSystem>().maxHealth, lm.totalEnemyHP);
            Assert.Equal(0, lm.currentWave);
            Assert.Equal(1, Alive);
            lm.GenerateFloor();
            Session.Execute("wait 0.1");
            Assert.Equal(400, Object.FindObjectsOfType<FloorTile>().Length);
        }

        [Fact]
        public void WavesSpawnInTheirPatternAfterTheDelayAndTheLastClearedWins()
        {
            LevelManager.SetDifficulty(3);
            LevelManager lm = Open(1);
            LevelManager.SetDifficulty(1);
            PlayerEntity.inst.DisableCollisions();
            Assert.Equal(new float[] { -1, 1, -1, 1, 0 }, lm.enemyInstances.Select(e => Mathf.Round(e.transform.position.x)));
            Assert.InRange(lm.enemyInstances[4].transform.position.z, -15.5f, -14.5f);
            Assert.Equal(6, lm.enemyInstances[0].GetComponent<HealthSystem>().maxHealth);
            int[] alive = { 0, 9, 20, 31 };
            for (int w = 1; w < 4; w++)
            {
                if (w < 3)
                {
                    Kill(lm.enemyInstances);
                }

                Session.Execute("wait 1.5");
                Assert.Equal(w < 3 ? 0 : 20, Alive);
                Session.Execute("wait 0.8");
                Assert.Equal(alive[w], Alive);
            }

            Kill(lm.enemyInstances);
            Session.Execute("wait 0.5");
            Assert.True(Shown("VictoryScreen"));
            Assert.Equal("Victory", Sound);
            Assert.Equal(0, Time.timeScale);
        }
    }
}
