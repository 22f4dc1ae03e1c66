using System;
using System.Collections.Generic;

namespace Levels
{
    /// <summary> Describes a level: the objects placed in it and its waves of enemies. </summary>
    [Serializable]
    public class Level
    {
        /// <summary> Objects that are placed in the level when it starts. </summary>
        public List<LevelObject> levelObjects = new List<LevelObject>();

        /// <summary> The waves of enemies, spawned one after the other. </summary>
        public List<Wave> waves = new List<Wave>();

        /// <summary> How long to wait between waves. 0 = use the LevelManager's default wave delay. </summary>
        public float waveDelay;
    }
}
