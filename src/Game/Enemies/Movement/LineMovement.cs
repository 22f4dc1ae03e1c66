/*
 * Moves an enemy in straight lines. In Order it holds a single heading; in Chaos it rerolls a
 * random heading on a timer unless chaos movement is off, and when enraged the rerolls chase the
 * player.
 */
using System.Collections;
using Game.Player;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Enemies.Movement
{
    public class LineMovement : MovementPatternMb
    {
        private Vector3 lastDir;

        protected override void Start()
        {
            base.Start();
            lastDir = directionVector;
        }

        protected override void OrderMovement()
        {
            StopAllCoroutines();
            // Enraged enemies keep the last chaos heading instead of going back to the spawn
            // direction.
            rb.velocity = (enraged ? lastDir : directionVector)*parameters.speed;
        }

        protected override void ChaosMovement()
        {
            StopAllCoroutines();
            if (noChaosMovement)
            {
                rb.velocity = Vector3.zero;
                return;
            }
            StartCoroutine(ChaosDiceRoll());
        }

        private IEnumerator ChaosDiceRoll()
        {
            const float dirAccuracy = 1;
            Vector3 targetOffset = new(Random.Range(-dirAccuracy, dirAccuracy), 0, Random.Range(-dirAccuracy, dirAccuracy));
            while (true)
            {
                lastDir = enraged
                    ? (PlayerEntity.inst.transform.position - transform.position + targetOffset).normalized
                    : DirectionVector(Random.Range(0, 8));
                if (enraged)
                    transform.forward = lastDir; // Make enemy look in direction of movement

                rb.velocity = lastDir * parameters.speed;
                // The int overload excludes the upper bound, so the wait is 1 to 3 whole seconds
                // when enraged and 1 to 6 otherwise.
                float rollDelay = enraged ? Random.Range(1, 4) : Random.Range(1, 7);
                yield return new WaitForSeconds(rollDelay);
            }
        }
    }
}
