// Stand-in for Unity: SceneManager, whose scenes are built by builders that the host registers under their build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> _builders = new Dictionary<int, Action>();
        private static int _active = -1;
        private static int _pending = -1;

        /// <summary> The host registers the builder of each scene of the build. </summary>
        public static void Register(int buildIndex, Action build)
        {
            _builders[buildIndex] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = _active };
        }

        /// <summary> Loads the scene at the end of the frame. </summary>
        public static void LoadScene(int buildIndex)
        {
            if (!_builders.ContainsKey(buildIndex))
            {
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build");
            }

            _pending = buildIndex;
        }

        internal static void LoadPending()
        {
            if (_pending < 0)
            {
                return;
            }

            int index = _pending;
            _pending = -1;
            Engine.UnloadScene();
            _active = index;
            Engine.Load(_builders[index]);
        }

        internal static void Reset()
        {
            _builders.Clear();
            _active = -1;
            _pending = -1;
        }
    }
}
