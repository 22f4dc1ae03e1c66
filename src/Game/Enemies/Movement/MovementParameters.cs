/*
 * Serializable movement values: a speed, plus an integer direction hidden from the Inspector.
 */
using System;
using UnityEngine;

namespace Game.Enemies.Movement
{
    [System.Serializable]
    public struct MovementParameters
    {
        [HideInInspector]
        public int direction;

        public float speed;
    }
}
