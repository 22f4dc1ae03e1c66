/*
 * The base class for enemies. Awake caches the HealthSystem, and Start hooks OnDeath to its death
 * event. InitiateMovement picks or attaches the movement component for a pattern and passes it the
 * parameters and flags. State-change events reach the abstract OrderBehavior and ChaosBehavior
 * only after the enemy has first touched a trigger tagged "Bounds". That first touch also runs the
 * behaviour for the current state once. ApplyDifficultyScaling scales health and movement speed.
 */
using Game.Enemies.Movement;
using UnityEngine;

namespace Game.Enemies.Types
{
    /// <summary>
    /// Abstract superclass for all entities that identify as enemies and pose danger to the player.<br></br>
    /// Enemies have the following core features:<br></br>
    /// - Deactivated at start<br></br>
    /// - Activated by TriggerZone<br></br>
    /// - Follows a path (start pos, orientation, movement behavior)<br></br>
    /// - Has health<br></br>
    /// - Has defined attack behavior<br></br>
    /// - Can die
    /// </summary>
    public abstract class EnemyEntity : GameEntity
    {
        /// <summary>
        /// direction is overwritten in InitiateMovement, and speed is scaled in
        /// ApplyDifficultyScaling.
        /// </summary>
        public MovementParameters parameters;
        protected HealthSystem hs;
        protected bool activated;
        
        /// <summary>
        /// Until this is set, state changes are ignored, so enemies outside the level do not
        /// attack.
        /// </summary>
        private bool _enteredBoundsOnce;
        [SerializeField] private bool enraged;
        [SerializeField] private bool noChaosMovement;
        public bool isAdd = false;

        #region Game Loop
        
        protected abstract void OrderBehavior();
        protected abstract void ChaosBehavior();
        
        protected virtual void Awake()
        {
            // Start relies on hs, so the HealthSystem must be on the same GameObject.
            hs = GetComponent<HealthSystem>();
        }

        protected override void Start()
        {
            base.Start();
            hs.onDeathEvent += OnDeath;
            // Fixes shimmering by preventing z-fighting if two enemies are stacked exactly on top of each other.
            transform.localScale += new Vector3(0, Random.Range(-0.01f, 0.01f), 0);
        }
        
        #endregion Game Loop

        #region Movement and Behavior

        public void InitiateMovement(Levels.MovementPattern pattern, int direction)
        {
            parameters.direction = direction;
            MovementPatternMb movement;
            switch (pattern)
            {
                case Levels.MovementPattern.Line:
                    // A line-movement enemy gets a new component on every call. The boss patterns
                    // reuse one found on this object or its children first.
                    movement = gameObject.AddComponent<LineMovement>();
                    break;
                case Levels.MovementPattern.Boss_Shotgun:
                    movement = gameObject.GetComponentInChildren<Boss1Movement>();
                    if (!movement)
                    {
                        movement = gameObject.AddComponent<Boss1Movement>();
                    }
                    break;
                case Levels.MovementPattern.Boss_Lasers:
                    movement = gameObject.GetComponentInChildren<Boss2Movement>();
                    if (!movement)
                    {
                        movement = gameObject.AddComponent<Boss2Movement>();
                    }
                    break;
                default:
                    Debug.LogError("Received unexpected movement pattern when initiating movement on enemy " + this);
                    // An unknown pattern returns here, so no movement is configured.
                    return;
            }
            movement.SetMovement(parameters);
            if (enraged) movement.Enrage();
            // The enraged and noChaosMovement flags are copied once, so later inspector changes do
            // not reach the movement component.
            movement.noChaosMovement = noChaosMovement;
        }

        #endregion Movement and Behavior

        #region Game Events

        private void OnEnable()
        {
            // The subscription follows enable and disable, so disabled enemies do not react.
            StateChanged += OnStateChanged;
        }

        private void OnDisable()
        {
            StateChanged -= OnStateChanged;
        }

        // called when the local state in the enemy has changed
        public void OnStateChanged(object sender, System.EventArgs args)
        {
            // only fire when within level bounds
            if (!_enteredBoundsOnce)
                return;

            // This cast assumes every StateChanged event carries StateEventArgs.
            State eventState = ((StateEventArgs)args).state;

            switch (eventState)
            {
                case State.Chaos:
                    ChaosBehavior();
                    break;
                case State.Order:
                    OrderBehavior();
                    break;
                default:
                    Debug.LogError("Unexpected state detected in enemy " + this);
                    break;
            }
        }

        public virtual void OnDeath()
        {
            // Find searches only direct children by name.
            Transform onDeathEffect = transform.Find("OnDeathEffect");
            if (onDeathEffect != null)
            {
                // The effect is unparented so it survives the Destroy below and can finish
                // playing.
                onDeathEffect.parent = null;
                onDeathEffect.GetComponent<ParticleSystem>().Play();
            }

            Levels.LevelManager.inst.EnemyDestroyed(this);
            
            Destroy(gameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            // only proceed if the enemy is entering bounds once
            if (!_enteredBoundsOnce && other.CompareTag("Bounds"))
            {
                _enteredBoundsOnce = true;
                
                // recalibrate to current state
                switch (state)
                {
                    case State.Chaos:
                        ChaosBehavior();
                        break;
                    case State.Order:
                        OrderBehavior();
                        break;
                    default:
                        Debug.LogError("Unexpected state detected in enemy " + this);
                        break;
                }
            }
        }
        
        #endregion Game Events

        #region Init
        
        public virtual void ApplyDifficultyScaling(float statScaling, float speedScaling)
        {
            // Rounding up keeps health from shrinking to zero. For example, a max of 10 at ×1.25
            // gives 12.5, which rounds to 13.
            hs.maxHealth = Mathf.CeilToInt(hs.maxHealth * statScaling);
            hs.currentHealth = Mathf.CeilToInt(hs.currentHealth * statScaling);
            parameters.speed *= speedScaling;
            // This needs a MovementPatternMb on this GameObject, such as one InitiateMovement
            // added.
            GetComponent<MovementPatternMb>().SetSpeed(parameters.speed);
        }
        
        #endregion Init
    }
}
