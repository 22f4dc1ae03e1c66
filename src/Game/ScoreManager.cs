using UnityEngine;

namespace Game
{
    /// <summary> This Singleton class keeps the score across level loads. </summary>
    public class ScoreManager : MonoBehaviour
    {
        public static ScoreManager inst;

        private int _score;

        private void Awake()
        {
            if (inst == null)
            {
                inst = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (inst != this)
            {
                Destroy(gameObject);
            }
        }

        public void Reset()
        {
            _score = 0;
        }
    }
}
