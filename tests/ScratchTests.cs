using System.Linq;
using Example;
using Game;
using Levels;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class ScratchTests
    {
        private readonly ITestOutputHelper _o;
        public ScratchTests(ITestOutputHelper o) { _o = o; }

        [Fact]
        public void Scratch()
        {
            Host.Start();
            LevelManager.SetDifficulty(3); foreach (string l in new[] { "click LevelSelection", "click Level2", "click Play", "wait 0.1" }) Session.Execute(l); LevelManager.SetDifficulty(1); Game.Player.PlayerEntity.inst.DisableCollisions();
            LevelManager lm = LevelManager.inst;
            foreach (var e in lm.enemyInstances.ToList()) e.GetComponent<HealthSystem>().DealDamage(999);
            for (int i = 0; i < 12; i++)
            {
                _o.WriteLine($"{i*0.25} wave {lm.currentWave} n {lm.enemyInstances.Count} ts {Time.timeScale}");
                Engine.Run(0.25f);
            }
        }
    }
}
