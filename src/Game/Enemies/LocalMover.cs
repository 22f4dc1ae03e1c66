using UnityEngine;

namespace Game.Enemies
{
    /// <summary> Moves a part of an enemy outward from its start position and back. </summary>
    public class LocalMover : MonoBehaviour
    {
        private Vector3 _startPosition;

        private void Awake()
        {
            _startPosition = transform.localPosition;
        }

        /// <summary> Moves the part outward from where it started. </summary>
        /// <param name="distance">How far to move it away from its start position</param>
        public void Expand(float distance)
        {
            transform.localPosition = _startPosition + _startPosition.normalized * distance;
        }

        /// <summary> Moves the part back to where it started. </summary>
        public void Retract()
        {
            transform.localPosition = _startPosition;
        }
    }
}
