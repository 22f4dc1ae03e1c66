/*
 * Base for enemy movement: the enemy flies in its spawn direction at the set speed until it first
 * enters a trigger tagged ExtraBounds. From then on the subclass's Order or Chaos movement is
 * applied for the current state and again on every state change. Leaving the Bounds trigger wraps
 * the enemy across, and leaving a DeathZone kills it. SetMovement has to run before Start for the
 * first velocity to use the given direction and speed.
 */
using Game.Enemies.Types;
using UnityEngine;

namespace Game.Enemies.Movement
{
    public abstract class MovementPatternMb : MonoBehaviour
    {
        protected MovementParameters parameters;
        protected EnemyEntity entity;
        protected Vector3 directionVector;
        protected Rigidbody rb;

        private bool _enteredBoundsOnce;
        
        public bool enraged = false;
        public bool noChaosMovement = false;
        
        protected abstract void OrderMovement();

        protected abstract void ChaosMovement();

        public void SetSpeed(float speed)
        {
            parameters.speed = speed;
        }

        public void Enrage()
        {
            enraged = true;
        }
        
        protected virtual void Awake()
        {
            rb = GetComponent<Rigidbody>();
            entity = GetComponent<EnemyEntity>();
        }
        
        protected virtual void Start()
        {
            if (rb) rb.velocity = directionVector*parameters.speed;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!_enteredBoundsOnce && other.CompareTag("ExtraBounds"))
            {
                _enteredBoundsOnce = true;
                // Any other state is only logged, and the spawn velocity stays as it was.
                switch (entity.state)
                {
                    case GameEntity.State.Chaos:
                        ChaosMovement();
                        break;
                    case GameEntity.State.Order:
                        OrderMovement();
                        break;
                    default:
                        Debug.LogError("Unexpected state detected in enemy " + this);
                        break;
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Bounds"))
            {
                Vector3 currentPosition = transform.position; 
                var x = currentPosition.x;
                var z = currentPosition.z;

                // Each axis that is outside the bounds is mirrored through zero: leaving at x = 12
                // past a max of 10 puts the enemy at x = −12, keeping y and the other axis.
                if (currentPosition.x > other.bounds.max.x || currentPosition.x < other.bounds.min.x)
                {
                    x *= -1;
                }

                if (currentPosition.z > other.bounds.max.z || currentPosition.z < other.bounds.min.z)
                {
                    z *= -1;
                }

                transform.position = new Vector3(x, currentPosition.y, z);
            }
            else if (other.CompareTag("DeathZone"))
            {
                GetComponent<HealthSystem>().Die();
            }
        }

        public virtual void SetMovement(MovementParameters parameters)
        {
            this.parameters = parameters;
            directionVector = DirectionVector(parameters.direction);
        }

        private void OnEnable()
        {
            // entity is fetched in Awake, which Unity runs before OnEnable, so the subscription
            // has its target.
            entity.StateChanged += OnStateChanged;
        }

        private void OnDisable()
        {
            entity.StateChanged -= OnStateChanged;
        }
        
        public void OnStateChanged(object sender, System.EventArgs args)
        {
            // State changes before the first ExtraBounds entry are ignored; that entry then
            // applies whatever state holds at the time.
            if (_enteredBoundsOnce)
            {
                switch (((StateEventArgs) args).state)
                {
                    case GameEntity.State.Chaos:
                        ChaosMovement();
                        break;
                    case GameEntity.State.Order:
                        OrderMovement();
                        break;
                    default:
                        Debug.LogError("Unexpected state detected in enemy " + this);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Turns one of eight steps into a flat unit vector, 45 degrees apart starting from −Z: 0
        /// gives (0,0,−1) and 2 gives (−1,0,0).
        /// </summary>
        protected Vector3 DirectionVector(int direction)
        {
            return Quaternion.Euler(0, 180 + 45 * direction, 0) * Vector3.forward;
        }
    }
}
