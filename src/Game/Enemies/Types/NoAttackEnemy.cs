/*
 * An enemy whose Order and Chaos reactions are empty, leaving only the shared base behaviour.
 */
using UnityEngine;

namespace Game.Enemies.Types
{
    public class NoAttackEnemy : EnemyEntity
    {
        protected override void OrderBehavior()
        {
        }

        protected override void ChaosBehavior()
        {
            
        }
    }
}
