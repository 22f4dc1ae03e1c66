/*
 * Turns Input System actions into player movement, aiming and two abilities whose effect depends
 * on whether the player is in Order or Chaos. Callbacks are bound in OnEnable and unbound in
 * OnDisable, and both use the InputManager created in Awake, which runs first. Holding action 1
 * fires bullets in Chaos or places shields in Order whenever its cooldown allows. Holding action 2
 * charges a distance and slows the player; on release it explodes at that distance in Chaos, or in
 * Order teleports there behind a full shield. Cooldowns are kept in _isOnCooldown and reported
 * through the two cooldown events. Every spawned ability object is recorded so ResetAll can remove
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Util.Colors;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Player
{
    public class PlayerController : MonoBehaviour
    {
        public event EventHandler Action1CooldownChanged;

        public event EventHandler Action2CooldownChanged;

        /// <summary>
        /// Index 0 raises the action 1 event and index 1 raises the action 2 event; any other index
        /// raises nothing.
        /// </summary>
        private void OnCooldownChanged(EventArgs e, int actionIndex)
        {
            switch (actionIndex) {
                case 0:
                    Action1CooldownChanged?.Invoke(this, e);
                    break;
                case 1:
                    Action2CooldownChanged?.Invoke(this, e);
                    break;
            }
        }

        [Header("Player Settings")] [SerializeField]
        private float moveSpeed = 1f;

        /// <summary>
        /// Equals moveSpeed except while action 2 charges, when it is scaled by ability2.slowdown;
        /// Move uses it only when a move input event arrives.
        /// </summary>
        private float _activeMoveSpeed;

        /// <summary>
        /// Indexed by action: 0 for action 1, 1 for action 2.
        /// </summary>
        private bool[] _isOnCooldown = new bool[3];

        [SerializeField] private Ability1 ability1;

        [Serializable]
        private struct Ability1
        {
            public float bulletCooldown;
            public float shieldCooldown;

            [Header("Bullet")] public AbilityUtility.InstantiateSettings bulletInstantiate;
            public BasicBullet.BulletSettings bulletSettings;

            [Header("Shield")] public AbilityUtility.InstantiateSettings shieldInstantiate;
            public BasicShield.ShieldSettings shieldSettings;
        }

        [SerializeField] private Ability2 ability2;

        [Serializable]
        private struct Ability2
        {
            public float cooldown;
            public float slowdown;

            public float minDistance;
            public float maxDistance;

            public float chargeSpeed;
            
            [Header("Explosion")] public AbilityUtility.InstantiateSettings explosionInstantiate;
            public Explosion.ExplosionSettings explosionSettings;

            [Header("FullShield")] public AbilityUtility.InstantiateSettings shieldInstantiate;
            public FullShield.ShieldSettings shieldSettings;
        }
        
        private InputManager _inputManager;

        public InputManager PlayerInputManager
        {
            get { return _inputManager; }
        } 
        
        private Rigidbody _rb; 
        private HealthSystem _hs;

        /// <summary>
        /// Handle kept so releasing action 1 can stop the repeating fire loop.
        /// </summary>
        private Coroutine _action1HoldRoutine;

        private Coroutine _chargeRoutine;
        /// <summary>
        /// Charged teleport or explosion distance in world units, grown by Charge from minDistance
        /// up to maxDistance.
        /// </summary>
        private float _currentCharge;
        
        /// <summary>
        /// True while action 2 is charging; it blocks action 1, action 3 and rotation input.
        /// </summary>
        private bool _isActiveAction2;
        /// <summary>
        /// Marks a hold of action 2 that started during its cooldown, so the matching release does
        /// nothing.
        /// </summary>
        private bool _startedHoldDuringCooldown;

        private Camera _camera;
        /// <summary>
        /// Stick direction, or for the mouse scheme the cursor's screen position; it starts facing
        /// +Z.
        /// </summary>
        private Vector2 _direction = new Vector2(0f, 1f);
        private bool _controlsSet;
        /// <summary>
        /// Set only by the "wasd_mouse" scheme; it selects cursor-relative aiming in Update and the
        /// custom cursor.
        /// </summary>
        private bool _isUsingMouse;

        [Header("References for Input-Settings")]
        [SerializeField] private GameObject marker;
        [SerializeField] private GameObject directionMarker;
        [SerializeField] private Texture2D cursorTexture;
        
        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            _hs = GetComponent<HealthSystem>();

            _playerEntity = GetComponent<PlayerEntity>();

            // Must be created here, because OnEnable subscribes to its actions right after Awake.
            _inputManager = new InputManager();
            _activeMoveSpeed = moveSpeed;
        }

        private void Start()
        {
            if (!_controlsSet)
            {
                // Skipped if SetControlScheme was already called; falls back to "wasd_mouse" when
                // no SettingsManager exists.
                SetControlScheme(SettingsManager.instance ? SettingsManager.instance.bindingGroup : "wasd_mouse");
            }

            _camera = Camera.main;

            ColorManager colorManager = ColorManager.inst;
            
            if (colorManager != null)
            {
                directionMarker.GetComponent<Renderer>().material.color = colorManager.GetComplementaryColor(0);
            }
        }

        public void SetControlScheme(string schemeName)
        {
            _controlsSet = true;

            if (schemeName.Equals("wasd_mouse"))
            {
                _isUsingMouse = true;
            }

            // Limits the actions to bindings in the chosen group, then EnableInput turns the
            // action map on.
            _inputManager.bindingMask = InputBinding.MaskByGroup(schemeName);

            EnableInput();
        }

        [Header("Pick-Up Settings")]
        public bool ability1UseAlternateAttackStats;
        public float ability1AlternateModeAttackCooldown = 0.1f;
        public float ability1AlternateModeAttackDamageMult = 1f;
        
        public bool ability1UseAlternateShieldStats;
        public float ability1AlternateModeShieldCooldown = 0.1f;
        [SerializeField] private BasicShield.ShieldSettings alternateShieldSetting;

        [SerializeField] private Collider boundsCollider;
        
        private Vector2 _previousDirection;

        /// <summary>
        /// Every bullet, shield and explosion spawned here, kept so ResetAll can destroy them.
        /// </summary>
        private List<Transform> abilityInstances = new List<Transform>();

        private void OnEnable()
        {
            InitializeInput();
        }

        private void InitializeInput()
        {
            _inputManager.Player.Action1.performed += Action1Hold;
            _inputManager.Player.Action1.canceled += Action1Release;

            _inputManager.Player.Action2.performed += Action2Hold;
            _inputManager.Player.Action2.canceled += Action2Release;

            _inputManager.Player.Action3.performed += Action3;
            
            _inputManager.Player.Move.performed += Move;
            _inputManager.Player.Move.canceled += Move;

            _inputManager.Player.Rotate.performed += Rotate;
        }
        
        private void OnDisable()
        {
            TerminateInput();
        }
        
        private void TerminateInput()
        {
            _inputManager.Player.Action1.performed -= Action1Hold;
            _inputManager.Player.Action1.canceled -= Action1Release;

            _inputManager.Player.Action2.performed -= Action2Hold;
            _inputManager.Player.Action2.canceled -= Action2Release;

            _inputManager.Player.Action3.performed -= Action3;
            
            _inputManager.Player.Move.performed -= Move;
            _inputManager.Player.Move.canceled -= Move;

            _inputManager.Player.Rotate.performed -= Rotate;
        }
        
        public void EnableInput()
        {
            _inputManager.Player.Enable();

            if (_isUsingMouse)
            {
                // Places the hotspot at the texture's centre so the cursor's middle marks the aim
                // point; the direction marker is hidden because the cursor shows the aim.
                Vector2 cursorHotspot = new Vector2(cursorTexture.width / 2f, cursorTexture.height / 2f);
                Cursor.SetCursor(cursorTexture, cursorHotspot, CursorMode.Auto);
                
                directionMarker.SetActive(false);
            }
            else
            {
                Cursor.visible = false;
            }
        }

        public void DisableInput()
        {
            _inputManager.Player.Disable();

            if (_isUsingMouse)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                Cursor.visible = true;
            }
        }

        /// <summary>
        /// Reports progress every frame and stops early when the player's Order or Chaos state
        /// changes, so a state switch refreshes both actions at once.
        /// </summary>
        private IEnumerator ActionCooldown(float cooldown, int actionIndex)
        {
            _isOnCooldown[actionIndex] = true;

            GameEntity.State stateOnActivation = _playerEntity.state;
            float current = 0f;
            while (true)
            {
                // Waits a frame before counting, so the first report already includes one frame of
                // time.
                yield return null;

                current += Time.deltaTime;
                    
                if (current > cooldown || stateOnActivation != _playerEntity.state)
                {
                    // Both ways out report a full bar (current equal to cooldown), so listeners
                    // always see the cooldown end.
                    current = cooldown;
                    break;
                }
                
                OnCooldownChanged(new CooldownEventArgs(current, cooldown), actionIndex);
            }
            
            OnCooldownChanged(new CooldownEventArgs(current, cooldown), actionIndex);

            _isOnCooldown[actionIndex] = false;
        }

        public void DealWithShieldCollision()
        {
            Debug.Log("ShieldCollision");
        }

        private void Action1Hold(InputAction.CallbackContext ctx)
        {
            // Release stops this loop, so a single press fires at most once per cooldown and
            // holding fires repeatedly.
            _action1HoldRoutine = StartCoroutine(Action1());
        }
        
        private void Action1Release(InputAction.CallbackContext ctx)
        {
            StopCoroutine(_action1HoldRoutine);
        }

        private IEnumerator Action1()
        {
            while (true)
            {
                // Checked every frame, so a held button fires as soon as the cooldown ends, but
                // not while action 2 charges.
                if (!_isOnCooldown[0] && !_isActiveAction2)
                {
                    if (PlayerEntity.inst.state == GameEntity.State.Chaos)
                    {
                        Chaos1();
                    } else if (PlayerEntity.inst.state == GameEntity.State.Order)
                    {
                        Order1();
                    }
                    else
                    {
                        Debug.LogError("Impossible player state!");
                    }
                }
                    
                yield return null;
            }
        }

        private void Chaos1()
        {
            // prepare bullet settings
            BasicBullet.BulletSettings bulletSettings = ability1.bulletSettings;
            float trueCooldown = ability1.bulletCooldown;
            
            if (ability1UseAlternateAttackStats)
            {
                trueCooldown = ability1AlternateModeAttackCooldown;
                // Alternate damage is rounded and kept at least 1: 4 damage at a multiplier of 0.2
                // gives 0.8, which rounds to 1, and 2 damage gives 0.4, which rounds to 0 and is
                // raised to 1.
                bulletSettings.damage = Mathf.Max(1, Mathf.RoundToInt(ability1AlternateModeAttackDamageMult * bulletSettings.damage));
            }
            
            StartCoroutine(ActionCooldown(trueCooldown, 0));

            Transform playerTransform = this.transform;
            Vector3 direction = playerTransform.forward;

            GameObject bullet = Instantiate(ability1.bulletInstantiate.prefab,
                playerTransform.position + direction * ability1.bulletInstantiate.distanceToShooter,
                Quaternion.Euler(BasicBullet.DirectionToEuler(direction)));
            bullet.GetComponent<BasicBullet>().SetBullet(bulletSettings, _hs);
            abilityInstances.Add(bullet.transform);
        }

        private void Order1()
        {
            // One pick-up flag chooses both the shorter cooldown and alternateShieldSetting.
            float trueCooldown = ability1UseAlternateShieldStats ? ability1AlternateModeShieldCooldown : ability1.shieldCooldown;
            StartCoroutine(ActionCooldown(trueCooldown, 0));
            
            Transform playerTransform = this.transform;
            Vector3 direction = playerTransform.forward;

            GameObject shield = Instantiate(ability1.shieldInstantiate.prefab,
                playerTransform.position + direction * ability1.shieldInstantiate.distanceToShooter,
                Quaternion.Euler(BasicShield.DirectionToEuler(direction)));
            shield.GetComponent<BasicShield>()
                .SetShield(ability1UseAlternateShieldStats ? alternateShieldSetting : ability1.shieldSettings, transform, gameObject.layer, true);
            abilityInstances.Add(shield.transform);
        }



        private void Action2Hold(InputAction.CallbackContext ctx)
        {
            // Nothing charges during a cooldown; the flag makes the next release return early.
            if (_isOnCooldown[1])
            {
                _startedHoldDuringCooldown = true;
                return;
            }
            
            _isActiveAction2 = true;
            // Movement slows only from the next Move event, because Move sets the velocity only
            // then.
            _activeMoveSpeed *= ability2.slowdown;
            _chargeRoutine = StartCoroutine(Charge());
        }
        
        private void Action2Release(InputAction.CallbackContext ctx)
        {
            // Swallows the release that matches a hold rejected for cooldown.
            if (_startedHoldDuringCooldown)
            {
                _startedHoldDuringCooldown = false;
                return;
            }
            
            if (_isOnCooldown[1])
            {
                return;
            }

            StopCoroutine(_chargeRoutine);
            
            Transform playerTransform = this.transform;
            
            // The target is the charge distance straight ahead of the player.
            Vector3 direction = _currentCharge * playerTransform.forward;
            Vector3 position = playerTransform.position + direction;

            // set to slightly shorter distance if outside playing area
            if (!boundsCollider.bounds.Contains(position))
            {
                // A bisection along the charge vector between the player and the target. The first
                // step goes back half the vector, then each step goes half as far as the last,
                // forward if inside the bounds and back if outside. With a charge of 8 and an edge
                // at 5.2, the point goes 4, 6, 5, 5.5, 5.25, 5.125 and on toward 5.2, ending
                // within 1/65536 of the vector.
                float oppositeDistance = 1f;
                int i = 0;
                while (i < 16)
                {
                    // added shifts to make sure length has enough precision
                    oppositeDistance *= 0.5f;

                    if (boundsCollider.bounds.Contains(position))
                    {
                        position += oppositeDistance * direction;
                    }
                    else
                    {
                        position -= oppositeDistance * direction;
                    }

                    i++;
                }

                // The last step may leave the point just outside, so it steps back by the final
                // 1/65536 of the vector.
                if (!boundsCollider.bounds.Contains(position))
                {
                    position -= oppositeDistance * direction;
                }
            }
            
            // do item effect
            if (PlayerEntity.inst.state == GameEntity.State.Chaos)
            {
                // The explosion is scaled uniformly by its radius at the clamped target.
                GameObject explosion = Instantiate(ability2.explosionInstantiate.prefab, position, Quaternion.identity);
                explosion.transform.localScale = Vector3.one * ability2.explosionSettings.radius;
                explosion.GetComponent<Explosion>().SetExplosion(ability2.explosionSettings, _hs);
                abilityInstances.Add(explosion.transform);
            } 
            else if (PlayerEntity.inst.state == GameEntity.State.Order)
            {
                // do move
                transform.position = position;
                
                // The player is moved first, so the shield and invincibility start at the new
                // spot.
                GameObject shield = Instantiate(ability2.shieldInstantiate.prefab, position, Quaternion.identity);
                shield.transform.localScale = Vector3.one * ability2.shieldSettings.radius;
                shield.GetComponent<FullShield>()
                    .SetShield(ability2.shieldSettings, transform, gameObject.layer, null);
                StartCoroutine(Invincibility(ability2.shieldSettings.activeTime));
                abilityInstances.Add(shield.transform);
            }
            else
            {
                Debug.LogError("Impossible player state!");
            }

            // Undoes the charge setup from Action2Hold: normal speed, inputs unblocked, charge
            // back to the minimum.
            _activeMoveSpeed = moveSpeed;
            _isActiveAction2 = false;
            _currentCharge = ability2.minDistance;
            
            // The marker drifts forward during Charge, so it goes back to its rest position (0,
            // -0.4, 0).
            marker.transform.localPosition = new Vector3(0, -0.4f, 0);
            marker.SetActive(false);
            
            // The cooldown starts on release, so charge time does not count toward it.
            StartCoroutine(ActionCooldown(ability2.cooldown, 1));
        }

        private IEnumerator Charge()
        {
            _currentCharge = ability2.minDistance;

            marker.SetActive(true);
            // The marker starts minDistance ahead and then moves by exactly what the charge grows
            // each frame.
            marker.transform.localPosition += Vector3.forward * ability2.minDistance;
            
            do
            {
                yield return null;
                
                // For example, with a minDistance of 2, a maxDistance of 6 and a chargeSpeed of 4,
                // the charge tops out after about one second.
                float change = ability2.chargeSpeed * Time.deltaTime;
                _currentCharge += change;
                marker.transform.localPosition += Vector3.forward * change;
            } while (_currentCharge <= ability2.maxDistance);
            
            // The last frame can pass the maximum, so the distance is clamped; the marker keeps
            // the small overshoot.
            _currentCharge = ability2.maxDistance;
        }

        /// <summary>
        /// Same layer swap as the boss enemy: the Invincible layer for the timer, then the layer
        /// from before.
        /// </summary>
        private IEnumerator Invincibility(float timer)
        {
            GameObject go = gameObject;
            int prevLayer = go.layer;
            go.layer = (int)AbilityUtility.HitLayer.Invincible;
            
            yield return new WaitForSeconds(timer);
            
            go.layer = prevLayer;
        }
        
        /// <summary>
        /// The pick-up cannot be used while action 2 charges.
        /// </summary>
        private void Action3(InputAction.CallbackContext ctx)
        {
            if (_isActiveAction2)
            {
                return;
            }
            
            PlayerEntity.inst.pickUpController.Activate();
        }

        private void Move(InputAction.CallbackContext ctx)
        {
            Vector2 input = ctx.ReadValue<Vector2>();
            // Stick Y becomes world Z, so movement stays on the ground plane; a cancel reads a
            // zero vector and stops the player.
            Vector3 movement = new Vector3(input.x, 0, input.y);
            _rb.velocity = movement * _activeMoveSpeed; 
        }

        private void Rotate(InputAction.CallbackContext ctx)
        {
            if (_isActiveAction2)
            {
                return;
            }

            // Ignored while charging, so the aim stays fixed until action 2 is released.
            _direction = ctx.ReadValue<Vector2>();
        }

        private void Update()
        {
            Vector2 direction = _direction;

            if (_isUsingMouse)
            {
                // While charging, the last mouse direction is reused so moving the cursor does not
                // turn the player.
                if (_isActiveAction2)
                {
                    direction = _previousDirection;
                }
                else
                {
                    Vector3 playerPosition = transform.position;
                    Vector3 screenPosition = _camera.WorldToScreenPoint(playerPosition);
                    Vector2 playerOnScreen = new Vector2(screenPosition.x, screenPosition.y);
                    
                    // Cursor screen position minus the player's screen position gives the aim;
                    // screen Y maps to world Z below.
                    direction = _direction - playerOnScreen;
                    _previousDirection = direction;
                }
            }
            
            // Y is zeroed so the player only turns about the vertical axis.
            Vector3 lookAtDirection = new Vector3(direction.x, 0, direction.y);
            transform.LookAt(transform.position + lookAtDirection);
        }

        public void ResetAll()
        {
            while (abilityInstances.Count > 0)
            {
                // Entries whose object was already destroyed compare equal to null in Unity and
                // are only removed from the list.
                if (abilityInstances[0] != null)
                {
                    Destroy(abilityInstances[0].gameObject);
                }

                abilityInstances.RemoveAt(0);
            }
        }

        private PlayerEntity _playerEntity;
    }
}
