using UnityEngine;

namespace Game.Util
{
    /// <summary> Destroys its GameObject after a delay, e.g. to let an effect fade out. </summary>
    public class DelayedSelfDestruct : MonoBehaviour
    {
        public void SelfDestruct(float seconds)
        {
            Destroy(gameObject, seconds);
        }
    }
}
