/*
 * Drives a boss's movement around a fixed anchor point. Start flattens the boss onto y = 0,
 * matches the anchor's height to it, and runs MoveToAnchor. MoveToAnchor steers the boss straight
 * at the anchor, snaps it into place once close enough, and sets _anchored. OrderMovement reruns
 * that approach. ChaosMovement waits for _anchored, then drifts while the entity stays in Chaos.
 * The drift picks a new random heading every one or two seconds and is pulled back toward the
 * anchor by a fixed per-axis amount.
 */
using System.Collections;
using UnityEngine;

namespace Game.Enemies.Movement
{
    public class Boss1Movement : MovementPatternMb
    {
        [Header("Movement")] [SerializeField] private float _speed = 3f;
        [Tooltip("Rotational velocity in °/s")] [SerializeField] private float _rotationSpeed = 90f;


        [Header("Anchor")] [SerializeField] private Vector3 _anchorPosition;
        /// <summary>
        /// A zero on an axis turns the anchor pull off for that axis instead of dividing by zero.
        /// </summary>
        [SerializeField] private Vector3 _anchorDistancePenaltyDivider;
        private Vector3 _anchorDistancePenalty;
        private bool _anchored;

        private Rigidbody _rb;
        private GameEntity _gameEntity;

        protected override void Awake()
        {
            base.Awake();
            _gameEntity = gameObject.GetComponent<GameEntity>();
            _rb = gameObject.GetComponent<Rigidbody>();
            // Each axis becomes the reciprocal of its divider. For example, a divider of (4, 0, 2)
            // gives a penalty of (0.25, 0, 0.5).
            _anchorDistancePenalty = new Vector3(
                _anchorDistancePenaltyDivider.x == 0 ? 0f : 1 / _anchorDistancePenaltyDivider.x,
                _anchorDistancePenaltyDivider.y == 0 ? 0f : 1 / _anchorDistancePenaltyDivider.y,
                _anchorDistancePenaltyDivider.z == 0 ? 0f : 1 / _anchorDistancePenaltyDivider.z);
        }

        protected override void ChaosMovement()
        {
            StartCoroutine(ChaosMovementRoutine());
        }

        protected override void OrderMovement()
        {
            StartCoroutine(MoveToAnchor());
        }

        private IEnumerator ChaosMovementRoutine()
        {
            float randomTime = 0;
            // Nothing here clears _anchored, so this wait only delays chaos movement until the
            // boss first reaches the anchor.
            while (!_anchored)
            {
                yield return 0;
            }

            while (_gameEntity.state == GameEntity.State.Chaos)
            {
                Vector3 toAnchor = _anchorPosition - transform.position;
                Vector3 direction = toAnchor.normalized;

                if (randomTime <= 0)
                {
                    // Random.Range with integer arguments excludes its upper bound, so the index
                    // is 0 to 7. Halving z before normalizing flattens that axis of the heading.
                    Vector3 chaosDirection = Vector3.Scale(DirectionVector(Random.Range(0, 8)), new Vector3(1, 1, 0.5f))
                        .normalized;
                    rb.velocity = chaosDirection * _speed;
                    // The integer overload returns 1 or 2, so each heading lasts one or two
                    // seconds.
                    randomTime = Random.Range(1, 3);
                }

                // The pull uses the normalized direction, so its strength does not grow with
                // distance. Renormalizing keeps the speed at exactly _speed.
                rb.velocity = (rb.velocity + Vector3.Scale(direction, _anchorDistancePenalty)).normalized * _speed;
                yield return 0;
                randomTime -= Time.deltaTime;
            }
        }

        private IEnumerator Rotate(GameEntity.State state)
        {
            float pastTime = 0;
            while (pastTime < 180 / _rotationSpeed)
            {
                rb.rotation = Quaternion.RotateTowards(rb.rotation,
                    Quaternion.Euler(state == GameEntity.State.Chaos ? 270 : 90, 0, 0), _rotationSpeed * Time.deltaTime);
                yield return 0;
                pastTime += Time.deltaTime;
            }
        }

        private IEnumerator MoveToAnchor()
        {
            while (Vector3.Distance(_anchorPosition, transform.position) > 0.1)
            {
                rb.velocity = (_anchorPosition - transform.position).normalized * _speed;
                yield return 0;
            }

            rb.velocity = Vector3.zero;
            // The loop stops within 0.1 units, so the final snap removes that leftover offset.
            transform.position = _anchorPosition;
            _anchored = true;
        }

        private void Start()
        {
            transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
            // The boss was just moved to y = 0, so the anchor shares that height and the distance
            // check can reach the 0.1 threshold.
            _anchorPosition.y = transform.position.y;
            StartCoroutine(MoveToAnchor());
        }
    }
}
