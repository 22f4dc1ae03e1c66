using UnityEngine;

namespace Game.Utilities
{
    /// <summary> Component of a floor tile, by which the LevelManager keeps track of the generated floor. </summary>
    public class FloorTile : MonoBehaviour
    {
    }
}
