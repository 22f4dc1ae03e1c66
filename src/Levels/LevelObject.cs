using System;
using UnityEngine;

namespace Levels
{
    /// <summary> An object placed in a level when it starts. </summary>
    [Serializable]
    public class LevelObject
    {
        /// <summary> The prefab to instantiate. </summary>
        public Transform levelObjectPrefab;

        /// <summary> Where to place the object. </summary>
        public Vector3 position;
    }
}
