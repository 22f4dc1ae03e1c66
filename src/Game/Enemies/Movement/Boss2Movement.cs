/*
 * Drives the second boss along a fixed script, with the Order and Chaos hooks left empty. The
 * Movement coroutine started in Start first glides to the anchor (0, 0, anchorZ) and activates
 * every Boss2Enemy in the scene. It then keeps sweeping along one side of a square at distance
 * anchorZ from the center. Each time a sweep ends, every Boss2Enemy gets ReachedGoal and the boss
 * jumps to the start of a random side. Motion is capped at movementSpeed units per second and
 * counts as arrived within movementAccuracy.
 */
using System;
using System.Collections;
using Game.Enemies.Types.Bosses.Boss2;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Enemies.Movement
{
    [RequireComponent(typeof(Boss2Enemy))]
    public class Boss2Movement : MovementPatternMb
    {
        [HideInInspector] public float baseMovementSpeed = -1;
        public float movementSpeed = 1;
        public float movementAccuracy = 0.1f;

        public float horizontalMovement = 5;
        public float anchorZ = 10;

        public float goalSideOffset = 16;

        public int moveState;
        private int hDir;

        public int rotDir;
        public int dir;
        public bool altDir;
        public Vector3 goal;
        
        private bool reachedAnchor; 
        
        private Vector3 Interpolate(Vector3 a, Vector3 b, float speed)
        {
            return Vector3.MoveTowards(a, b, speed * Time.deltaTime);
        }
        
        void Start()
        {
            // Records whatever speed is set when Start runs, so a speed given through SetMovement
            // beforehand is the one recorded.
            baseMovementSpeed = movementSpeed;
            StartCoroutine(Movement());
        }

        public override void SetMovement(MovementParameters parameters)
        {
            base.SetMovement(parameters);
            movementSpeed = parameters.speed;
        }

        private IEnumerator Movement()
        {
            while (true)
            {
                if (!reachedAnchor)
                {
                    transform.position = Interpolate(transform.position, new Vector3(0, 0, anchorZ), movementSpeed);
                    if (Vector3.Distance(transform.position, new Vector3(0, 0, anchorZ)) < movementAccuracy)
                    {
                        transform.position = new Vector3(0, 0, anchorZ);
                        reachedAnchor = true;
                        foreach (var enemy in FindObjectsOfType<Boss2Enemy>())
                        {
                            enemy.Activate();
                        }

                        // The first sweep starts from the anchor itself: with rotDir 0 the goal
                        // works out to (16,0,10) when altDir is set and (−16,0,10) otherwise,
                        // using the default offsets.
                        altDir = Random.value < 0.5f;
                        rotDir = 0;
                        goal = Quaternion.Euler(0, rotDir * 90 + (altDir ? 0 : -90), 0) *
                               (altDir
                                   ? new Vector3(goalSideOffset, 0, anchorZ)
                                   : new Vector3(anchorZ, 0, goalSideOffset));
                    }
                }
                else
                {
                    transform.position = Interpolate(transform.position, goal, movementSpeed);
                    if (Vector3.Distance(transform.position, goal) < movementAccuracy)
                    {
                        foreach (var enemy in FindObjectsOfType<Boss2Enemy>())
                        {
                            enemy.ReachedGoal();
                        }

                        // The int overload of Range excludes the upper bound, so rotDir picks one
                        // of four sides, 0 to 3, each a quarter turn around the center.
                        altDir = Random.value < 0.5f;
                        rotDir = UnityEngine.Random.Range(0, 4);
                        // For rotDir 0 with the defaults, altDir set starts at (10,0,16), targets
                        // (10,0,−16) and faces yaw 270 toward the center; altDir clear starts at
                        // (16,0,10), targets (−16,0,10) and faces yaw 180.
                        transform.position = Quaternion.Euler(0, rotDir * 90, 0) *
                                             (altDir
                                                 ? new Vector3(anchorZ, 0, goalSideOffset)
                                                 : new Vector3(goalSideOffset, 0, anchorZ));

                        goal = Quaternion.Euler(0, rotDir * 90 + (altDir ? 90 : -90), 0) *
                               (altDir
                                   ? new Vector3(goalSideOffset, 0, anchorZ)
                                   : new Vector3(anchorZ, 0, goalSideOffset));
                        transform.rotation = Quaternion.Euler(0, rotDir * 90 + ((altDir ? (270) : 180)), 0);
                    }
                }

                yield return null;
            }
        }
        
        /// <summary>
        /// Once the anchor is reached, this routine moves back and forth between x =
        /// ±horizontalMovement at z = anchorZ, picking the first side at random and flipping at
        /// each end.
        /// </summary>
        private IEnumerator MoveToTarget()
        {
            while (true)
            {
                if (!reachedAnchor)       
                {
                    Debug.Log("Moving to anchor");
                    transform.position =
                        Interpolate(transform.position, new Vector3(0, 0, anchorZ), movementSpeed);
                    if (Vector3.Distance(transform.position, new Vector3(0, 0, anchorZ)) < movementAccuracy)
                    {
                        transform.position = new Vector3(0, 0, anchorZ);
                        reachedAnchor = true;
                        foreach (var enemy in FindObjectsOfType<Boss2Enemy>())
                        {
                            enemy.Activate();
                        }
                    }
                }
                else
                {
                    if (hDir == 0)
                    {
                      // Range(0, 2) gives 0 or 1, which maps to −1 or +1.
                      hDir = UnityEngine.Random.Range(0, 2) * 2 - 1;  
                    }

                    var desiredPosition = new Vector3(horizontalMovement * hDir, 0, anchorZ);
                    if (Vector3.Distance(transform.position, desiredPosition) < movementAccuracy)
                    {
                        hDir *= -1;
                        transform.position = desiredPosition;
                    }
                    else
                    {
                        transform.position =
                            Interpolate(transform.position, desiredPosition, movementSpeed);
                    }
                }

                yield return null;
            }
        }

        protected override void OrderMovement()
        {
            
        }

        protected override void ChaosMovement()
        {    
            
        }
    }
}
