/*
 * An enemy that does nothing on Order or Chaos changes and keeps the base health and death.
 */
using UnityEngine;

namespace Game.Enemies.Types
{
    public class TrainingDummy : EnemyEntity
    {
        protected override void OrderBehavior()
        {
        }

        protected override void ChaosBehavior()
        {
        }
    }
}
