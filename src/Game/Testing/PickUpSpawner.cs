/*
 * Keeps a pick-up at each listed position: every spawnDelay seconds it refills any empty slot
 * through the pick-up manager, optionally forcing one pick-up type, and it draws the positions as
 * axis rays while selected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Testing
{
    public class PickUpSpawner : MonoBehaviour
    {
        public static PickUpSpawner inst;
        public float spawnDelay = 2;
        public List<Vector3> spawnPositions = new List<Vector3>();
        public List<Transform> instances = new List<Transform>();
        public PickUp forcedPickUp = PickUp.None;
        
        private float timer = 0;

        private void Awake()
        {
            if (!inst)
            {
                inst = this;
            }
            else if(inst != this)
            {
                // A second instance removes only this component, not its GameObject.
                Destroy(this);
            }
        }
        
        private void Update()
        {
            // timer starts at zero, so the first frame spawns at once.
            timer -= Time.deltaTime;
            
            if (timer <= 0)
            {
                // Pads the slot list so each spawn position has an entry; a destroyed pick-up
                // compares equal to null, so its slot gets refilled.
                while (instances.Count < spawnPositions.Count)
                {
                    instances.Add(null);
                }
                
                for (int i = 0; i < spawnPositions.Count; i++)
                {
                    if (instances[i] == null)
                    {
                        instances[i] = PickUpManager.inst.SpawnPickUp(spawnPositions[i], 1f, forcedPickUp);
                    }
                }

                timer = spawnDelay;
            }
        }
        
        private void OnDrawGizmosSelected()
        {
            foreach (Vector3 position in spawnPositions)
            {
                Debug.DrawRay(position, Vector3.right, Color.red);
                Debug.DrawRay(position, Vector3.up, Color.green);
                Debug.DrawRay(position, Vector3.forward, Color.blue);
            }
        }
    }
}
