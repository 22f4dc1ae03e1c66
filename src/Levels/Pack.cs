using System;
using UnityEngine;

namespace Levels
{
    /// <summary> A group of enemies of one type, spawned together in a pattern. </summary>
    [Serializable]
    public class Pack
    {
        /// <summary> How the enemies of a pack are arranged. </summary>
        public enum SpawningPattern
        {
            box, rectangle, sphere, circle, cross, twolines
        }

        /// <summary> How many enemies there are along one side of the pack. </summary>
        public int packSize;

        /// <summary> How much space one enemy takes up on the x and z axis. </summary>
        public Vector3 enemySize;

        /// <summary> Offset of the pack from its spawn point. </summary>
        public Vector3 packOffset;

        /// <summary> Direction the pack comes from, in steps of 45°. </summary>
        public int direction;

        /// <summary> The enemy prefab. </summary>
        public Transform prefab;

        /// <summary> How the enemies move. </summary>
        public MovementPattern movementPattern;

        /// <summary> How the enemies are arranged. </summary>
        public SpawningPattern spawningPattern;
    }
}
