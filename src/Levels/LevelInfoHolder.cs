using System.Collections.Generic;
using UnityEngine;

namespace Levels
{
    /// <summary> This Singleton class holds the levels across scene loads. </summary>
    public class LevelInfoHolder : MonoBehaviour
    {
        public static LevelInfoHolder instance;

        /// <summary> A list of all levels. </summary>
        public List<Level> levels = new List<Level>();

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
