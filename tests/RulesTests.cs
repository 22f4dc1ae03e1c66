/*
 * Checks LevelManager's difficulty tables, in which five indices map to a name, a stat multiplier
 * and a speed multiplier. An index outside the table gives a null name and multipliers of 1.
 */
using Levels;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void DifficultyNamesAndMultipliers()
        {
            string[] names = { "Game Journalist", "Easy", "Normal", "Hard", "Impossible" };
            float[] stats = { 0.5f, 0.5f, 1f, 2f, 5f };
            float[] speeds = { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
            for (int d = 0; d < 5; d++)
            {
                Assert.Equal(names[d], LevelManager.DifficultyToString(d));
                Assert.Equal(stats[d], LevelManager.DifficultyToStatMultiplier(d));
                Assert.Equal(speeds[d], LevelManager.DifficultyToSpeedMultiplier(d));
            }

            Assert.Null(LevelManager.DifficultyToString(7));
            Assert.Equal(1f, LevelManager.DifficultyToStatMultiplier(7));
            Assert.Equal(1f, LevelManager.DifficultyToSpeedMultiplier(7));

            // SetDifficulty clamps a negative value to 0, and the parameterless DifficultyToString
            // then reads that stored index. The final call restores 1 because the setting is
            // shared static state.
            LevelManager.SetDifficulty(-3);
            Assert.Equal(0, LevelManager.GetDifficulty());
            Assert.Equal("Game Journalist", LevelManager.DifficultyToString());
            LevelManager.SetDifficulty(1);
        }
    }
}
