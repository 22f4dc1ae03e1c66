/*
 * Drives the level's timed swing between chaos and order. While no transition runs, FixedUpdate
 * fills a state counter from 0 to 100. When the counter fills, a transition moves a shared value
 * between 0 (the chaos end) and the threshold (the order end); the transition can be reversed or
 * paused, and when it finishes the alternate pattern texture is swapped in. Each unpaused step
 * pushes that value and the status into global shader properties, and UpdateState, called per
 * entity, reads the pattern texture at the entity's position to decide when that entity flips.
 */
using System;
using Game;
using UnityEngine;

namespace Levels
{
    public class StateManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton assigned in Awake.
        /// </summary>
        public static StateManager inst;

        // NOTE: StateSpeed values have to be devisors of 100!
        private float _stateProgressSpeed = 20;
        /// <summary>
        /// Units of transition progress per second. With the default threshold of 5 a full
        /// transition takes 5 seconds, just as the state speed of 20 fills the 100-point counter in
        /// 5 seconds.
        /// </summary>
        private float _transitionSpeed = 1;
        
        [SerializeField] [Tooltip("Threshold at which state of entity changes. Equals duration of transition process")]
        private float _transitionThreshold = 5;
        
        /// <summary>
        /// Full scale of the state counter; SetStateDuration divides it by the wanted seconds to
        /// get the counter speed.
        /// </summary>
        private const float StateThreshold = 100;
    
        /// <summary>
        /// World extent of the floor along x and z, computed in Awake and sent to shaders as
        /// LevelSize.
        /// </summary>
        private Vector2 _levelSize;
        public LevelManager levelManager;
        
        [SerializeField] private float _stateProgress;
        /// <summary>
        /// Runs from 0 at the chaos end to _transitionThreshold at the order end; a finished
        /// transition leaves it exactly on one end.
        /// </summary>
        [SerializeField] private float _transitionProgress;
    
        /// <summary>
        /// Cast to int for the TransitionStatus shader global, so shaders see the explicit enum
        /// numbers Chaos 0, Order 1 and Inactive 2.
        /// </summary>
        [SerializeField] private Transition _transitionStatus = Transition.Inactive;
        // Transition stages
        public enum Transition { Chaos = 0, Order = 1, Inactive = 2 }
        
        // Transition flags
        private bool _firstTransitionBegun;
        /// <summary>
        /// When set, the next finished transition calls Pause, so Unpause(true) lets exactly one
        /// transition play.
        /// </summary>
        private bool _singleTransition;
        /// <summary>
        /// Flips the running transition so it heads back toward where it started; cleared when a
        /// transition ends or on Reset.
        /// </summary>
        private bool _reversed;
        /// <summary>
        /// While set, FixedUpdate does nothing at all, including the shader updates.
        /// </summary>
        private bool _transitionPaused;
        
        // Texture maps
        [SerializeField][Tooltip("Texture which defines the transition pattern")]
        private Texture2D _transitionTex = null;
        /// <summary>
        /// Swapped with _transitionTex at the end of every transition, so the two fields trade
        /// places each time.
        /// </summary>
        [SerializeField][Tooltip("If set, transitions will alternate between both textures")]
        private Texture2D _alternateTransitionTex = null;

        // Events
        public event EventHandler StateProgressChanged;
        /// <summary>
        /// Both events carry a StateEventArgs with the state counter, its full scale, the
        /// transition value and its threshold. They fire only from the property setters, so direct
        /// writes to the backing fields raise nothing.
        /// </summary>
        public event EventHandler TransitionProgressChanged;
        
        // Properties
        private float StateProgress
        {
            get => _stateProgress;
            set
            {
                _stateProgress = value;
                OnStateProgressChanged(new StateEventArgs(_stateProgress, StateThreshold, TransitionProgress, _transitionThreshold));
            }
        }

        private float TransitionProgress
        {
            get => _transitionProgress;
            set
            {
                _transitionProgress = value;
                OnTransitionProgressChanged(new StateEventArgs(_stateProgress, StateThreshold, _transitionProgress, _transitionThreshold));
            }
        }
        public Transition TransitionStatus => _transitionStatus;

        // External methods
        public void Pause()
        {
            _transitionPaused = true;
            // Also drops the single-transition flag, so a later plain Unpause runs continuously.
            _singleTransition = false;
        }

        public void SetStateDuration(float stateDuration)
        {
            // Speed in counter points per second, e.g. a duration of 4 gives 100 / 4 = 25.
            _stateProgressSpeed = StateThreshold / stateDuration;
        }

        public void SetTransitionStart(bool startWithChaos)
        {
            // Puts the transition value at the chaos end (0) or the order end (threshold) without
            // touching the status.
            TransitionProgress = startWithChaos ? 0 : _transitionThreshold;
        }
        
        public void SetTransitionDuration(float transitionDuration)
        {
            // E.g. threshold 5 and duration 2.5 give 2 units per second.
            _transitionSpeed = _transitionThreshold / transitionDuration;
        }

        public void Reset(GameEntity.State state, bool startWithTransition = false)
        {
            // Jumps straight to an end of the transition range; an unknown state only logs and
            // leaves the value as it was.
            switch (state)
            {
                case GameEntity.State.Chaos:
                    TransitionProgress = 0;
                    break;
                case GameEntity.State.Order:
                    TransitionProgress = _transitionThreshold;
                    break;
                default:
                    Debug.LogError("Invalid State enum");
                    break;
            }

            // A full counter makes the next unpaused FixedUpdate start a transition at once.
            if (startWithTransition) StateProgress = StateThreshold;
            else StateProgress = 0;

            // Aborts any running transition; the paused flag is left unchanged.
            _transitionStatus = Transition.Inactive;
            _reversed = false;
        }

        public void SetTransitionMaps(Texture2D mainTransition, Texture2D alternateTransition = null)
        {
            // The main map may not be null; a null alternate turns off swapping in
            // SwapTransitions.
            _transitionTex = mainTransition ?? throw new ArgumentNullException(nameof(mainTransition));
            _alternateTransitionTex = alternateTransition;
            
            Shader.SetGlobalTexture("TransitionMap", _transitionTex);
        }

        public void TriggerTransition()
        {
            // When idle, filling the counter starts a transition on the next unpaused step; during
            // a transition the call reverses the direction instead.
            switch (_transitionStatus)
            {
                case Transition.Inactive:
                    StateProgress = StateThreshold;
                    break;
                case Transition.Chaos:
                    _reversed = !_reversed;
                    break;
                case Transition.Order:
                    _reversed = !_reversed;
                    break;
            }
        }

        public void TriggerTransitionTo(GameEntity.State nextState)
        {
            switch (_transitionStatus)
            {
                case Transition.Inactive:
                    // Starts only when the value sits on the opposite end: at the threshold
                    // (order) when the target is chaos, or at 0 when it is order. The comparison
                    // is exact; finished transitions, Reset and SetTransitionStart leave the value
                    // exactly on an end.
                    if (TransitionProgress == (nextState == GameEntity.State.Chaos ? _transitionThreshold : 0))
                        StateProgress = StateThreshold;
                    break;
                case Transition.Chaos:
                    // A chaos transition moves the value down toward 0, and reversing it sends it
                    // back up toward order, so reversed is set exactly when order is the target.
                    _reversed = nextState == GameEntity.State.Order;
                    break;
                case Transition.Order:
                    _reversed = nextState == GameEntity.State.Chaos;
                    break;
            }
        }

        public void Unpause(bool singleTransition = false)
        {
            _transitionPaused = false;
            _singleTransition = singleTransition;
        }

        /// <summary>
        /// Called per entity. It decides whether the entity's state must flip for the current
        /// transition value, using the pattern map's red channel at the entity's floor position as
        /// a per-location offset.
        /// </summary>
        public void UpdateState(GameEntity entity)
        {
            float progress;
            
            if (_transitionTex == null)
            {
                Debug.LogWarning("Transition Texture not set");
                // Without a map every entity uses the bare transition value, so all flip together.
                progress = TransitionProgress;
            }
            else
            {
                // Normalize entity position
                Vector2 uv = NormalizeLevelPosition(entity);
                
                // Get int value from texture and transform into float threshold
                Color texColor = _transitionTex.GetPixelBilinear(uv.x, uv.y);

                // If transitioning to order (reversed), subtract main transition threshold
                if(_transitionStatus == Transition.Order && texColor.b < .9f)
                    texColor.r = 1 - texColor.r;

                // Red shifts where an entity flips. With threshold 5 and red 0.4 the offset is 2,
                // so the sum reaches 5 once the transition value passes 3.0001. The 0.0001 keeps
                // an entity under full red at value 0 just below the threshold (4.9999).
                progress = texColor.r * _transitionThreshold + Mathf.Min(TransitionProgress, _transitionThreshold) - 0.0001f;
            }

            GameEntity.State currentState = GameEntity.State.Chaos;
            // The base state is chaos, or order for entities with invertedState.
            if (entity.invertedState) currentState = GameEntity.State.Order;

            // Check if transition progress exceeds threshold
            if (entity.state == currentState ? progress >= _transitionThreshold : progress < _transitionThreshold)
            {
                // The test is relative to the base state: an entity in it is swapped once progress
                // reaches the threshold, and an entity out of it once progress falls below.
                entity.SwapState();
            }
        }
        
        private void Awake()
        {
            if (inst == null)
            {
                inst = this;
            }
            else if (inst != this)
            {
                // A duplicate destroys its GameObject and returns before touching LevelManager or
                // the shader globals.
                Destroy(gameObject);
                return;
            }
            
            // Init values
            levelManager = FindObjectOfType<LevelManager>();
            // Needs a LevelManager in the scene; floorSize is scaled by the tile size to get world
            // units.
            _levelSize = (Vector2)levelManager.floorSize * levelManager.floorTileSize;
            
            // Shader globals are shared by all materials, so these are set once here;
            // TransitionOrder is fixed at 1.
            Shader.SetGlobalFloat("TransitionThreshold", _transitionThreshold);
            Shader.SetGlobalVector("LevelSize", _levelSize);
            Shader.SetGlobalInteger("TransitionOrder", 1);
        }

        /// <summary>
        /// Converts the entity's x/z position into a pixel of the main map. The level is taken as
        /// centred on the origin, so x = -width/2 maps to column 0 and x = +width/2 to the texture
        /// width, rounded to the nearest pixel.
        /// </summary>
        private Vector2Int CalcTexPosition(GameEntity entity)
        {
            Vector2 position = new Vector2
                ((_levelSize.x / 2 + entity.transform.position.x) / _levelSize.x,
                    (_levelSize.y / 2 + entity.transform.position.z) / _levelSize.y);

            return new Vector2Int(Mathf.RoundToInt(position.x * _transitionTex.width),
                Mathf.RoundToInt(position.y * _transitionTex.height));
        }
        
        private void FixedUpdate()
        {
            // Paused steps leave the value, the status and the shader globals untouched.
            if (!_transitionPaused)
            {
                switch (_transitionStatus) {
                    // Order transition begun
                    case Transition.Order:
                        // An order transition rises to the threshold. The check lets the value
                        // step once past the end before the else branch clamps it.
                        if (!_reversed && TransitionProgress <= _transitionThreshold)
                        {
                            TransitionProgress += Time.fixedDeltaTime * _transitionSpeed;
                        } else if (_reversed && TransitionProgress >= 0)
                        {
                            TransitionProgress -= Time.fixedDeltaTime * _transitionSpeed;
                        }
                        else
                        {
                            _transitionStatus = Transition.Inactive;
                            // A reversed order transition returns to 0, where it began; otherwise
                            // it settles on the threshold.
                            TransitionProgress = _reversed ? 0 : _transitionThreshold;
                            _reversed = false;
                            // Swapping maps here makes the next transition use the other pattern.
                            SwapTransitions();
                            
                            if(_singleTransition) Pause();
                        }
                        break;
                    
                    // Chaos transition begun
                    case Transition.Chaos:
                        if (!_reversed && TransitionProgress >= 0)
                        {
                            TransitionProgress -= Time.fixedDeltaTime * _transitionSpeed;
                        } else if (_reversed && TransitionProgress <= _transitionThreshold)
                        {
                            TransitionProgress += Time.fixedDeltaTime * _transitionSpeed;
                        }
                        else
                        {
                            _transitionStatus = Transition.Inactive;
                            // Mirror of the order case: a finished chaos transition lands on 0,
                            // and a reversed one lands back on the threshold.
                            TransitionProgress = _reversed ? _transitionThreshold : 0;
                            _reversed = false;
                            SwapTransitions();
                                
                            if(_singleTransition) Pause();
                        }
                        break;
                    
                    // Transition inactive
                    case Transition.Inactive:
                        // The counter only advances while idle. E.g. at speed 20 and a 0.02 s
                        // fixed step it gains 0.4 per step and fills after 250 steps.
                        StateProgress += _stateProgressSpeed * Time.fixedDeltaTime;
                        if (StateProgress >= StateThreshold)
                        {
                            // Sitting at the order end starts a chaos transition, and anywhere
                            // else starts an order one. The counter reset writes the field
                            // directly, so no StateProgressChanged event is raised for it.
                            _transitionStatus = Mathf.Approximately(TransitionProgress, _transitionThreshold) ? Transition.Chaos : Transition.Order;
                            _stateProgress = 0;
                        }
                        break;
                }
                
                Shader.SetGlobalFloat("TransitionProgress", TransitionProgress);
                Shader.SetGlobalInteger("TransitionStatus", (int)_transitionStatus);
            }
        }

        private Vector2 NormalizeLevelPosition(GameEntity entity)
        {
            // Reads the level size from LevelManager.inst on each call. With a 20-unit wide floor,
            // x = -10 gives 0, x = 0 gives 0.5 and x = 10 gives 1; z maps to v the same way.
            Vector2 levelSize = (Vector2)LevelManager.inst.floorSize * LevelManager.inst.floorTileSize;
            return new Vector2
                ((levelSize.x / 2 + entity.transform.position.x) / levelSize.x,
                    (levelSize.y / 2 + entity.transform.position.z) / levelSize.y);
        }
        private void OnStateProgressChanged(EventArgs e)
        {
            StateProgressChanged?.Invoke(this, e);
        }
        private void OnTransitionProgressChanged(EventArgs e)
        {
            TransitionProgressChanged?.Invoke(this, e);
        }

        private void Start()
        {
            // Publishes the inspector-assigned map after all Awake calls have run.
            Shader.SetGlobalTexture("TransitionMap", _transitionTex);
        }

        private void SwapTransitions()
        {
            // Without an alternate the main map stays and nothing is resent to shaders.
            if (!_alternateTransitionTex) return;
            
            Texture2D tempTex = _transitionTex;
            _transitionTex = _alternateTransitionTex;
            _alternateTransitionTex = tempTex;
            
            Shader.SetGlobalTexture("TransitionMap", _transitionTex);
        }
    }
}
