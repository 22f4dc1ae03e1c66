using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary> This Singleton class spawns pick-ups and knows which type each spawned pick-up is. </summary>
    public class PickUpManager : MonoBehaviour
    {
        public static PickUpManager inst;

        [SerializeField] private Transform pickUpPrefab;

        private Dictionary<Transform, PickUp> _pickUps = new Dictionary<Transform, PickUp>();

        private void Awake()
        {
            if (inst == null)
            {
                inst = this;
            }
            else if (inst != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary> Spawns a pick-up with the given chance. </summary>
        /// <param name="position">Where to spawn the pick-up</param>
        /// <param name="chance">Chance to spawn (0.0 - 1.0)</param>
        /// <param name="forced">The type of the pick-up, or PickUp.None for a random type</param>
        /// <returns>The spawned pick-up or null if none was spawned</returns>
        public Transform SpawnPickUp(Vector3 position, float chance, PickUp forced)
        {
            if (Random.value > chance)
            {
                return null;
            }

            PickUp type = forced;

            if (type == PickUp.None)
            {
                type = (PickUp)Random.Range((int)PickUp.Laser, (int)PickUp.HealthUp + 1);
            }

            Transform pickUp = Instantiate(pickUpPrefab, position, Quaternion.identity);
            _pickUps.Add(pickUp, type);

            return pickUp;
        }

        /// <summary> Collects a spawned pick-up: destroys it and returns its type. </summary>
        /// <returns>The type of the pick-up, or PickUp.None if the transform is no spawned pick-up</returns>
        public PickUp Collect(Transform pickUp)
        {
            if (!_pickUps.TryGetValue(pickUp, out PickUp type))
            {
                return PickUp.None;
            }

            _pickUps.Remove(pickUp);
            Destroy(pickUp.gameObject);

            return type;
        }

        /// <summary> Destroys all spawned pick-ups. </summary>
        public void Clear()
        {
            foreach (Transform pickUp in _pickUps.Keys)
            {
                if (pickUp != null)
                {
                    Destroy(pickUp.gameObject);
                }
            }

            _pickUps.Clear();
        }
    }
}
