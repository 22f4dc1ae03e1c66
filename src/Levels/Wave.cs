using System;
using System.Collections.Generic;

namespace Levels
{
    /// <summary> A wave of enemies, made up of packs. </summary>
    [Serializable]
    public class Wave
    {
        /// <summary> The packs of enemies spawned in this wave. </summary>
        public List<Pack> packs = new List<Pack>();

        /// <summary> If the next wave may spawn before all enemies of this wave are defeated. </summary>
        public bool spawnIfNotClear;
    }
}
