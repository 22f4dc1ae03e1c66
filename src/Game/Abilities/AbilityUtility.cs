/*
 * Shared ability types: a set of hit-layer categories with explicit numeric values, and a
 * serializable struct pairing a prefab with a distance value.
 */
using System;
using Game.Abilities.Lasers;
using Levels;
using UnityEngine;

namespace Game.Abilities
{
    public static class AbilityUtility
    {
        /// <summary>
        /// Every member has an explicit value from 9 to 15, so casting to int gives those numbers
        /// rather than positions 0 to 6.
        /// </summary>
        public enum HitLayer
        {
            PlayerBlocked = 9,
            PlayerUnblocked = 10,
            EnemyBlocked = 11,
            EnemyUnblocked = 12,
            AllBlocked = 13,
            AllUnblocked = 14,
            Invincible = 15,
        }
        
        [Serializable]
        public struct InstantiateSettings
        {
            public float distanceToShooter;
            public GameObject prefab;
        }
    }
}
