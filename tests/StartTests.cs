/*
 * Plays a recorded menu-and-combat script end to end and checks that a level started with a wave
 * and enemies. Clicking Level2 yields currentLevel 1 because level indices are zero-based.
 */
using Example;
using Levels;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void ThePlayedSequenceReachesLevelOnesFirstWave()
        {
            Host.Start();
            foreach (string line in new[] { "click LevelSelection", "wait 0.5", "click Level2", "click Play", "wait 2", "status", "press Action1",
                         "wait 1", "status", "release Action1", "wait 8", "press Action1", "wait 2", "release Action1", "status" })
            {
                Session.Execute(line);
            }

            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(1, LevelManager.inst.currentLevel);
            Assert.True(LevelManager.inst.currentWave >= 0);
            Assert.True(LevelManager.inst.totalEnemyCount > 0);
        }
    }
}
