    /*
     * Runs a boss enemy that alternates between an Order phase and a Chaos phase, using the
     * OrderBehavior and ChaosBehavior hooks of EnemyEntity. In Order it spawns a colored full
     * shield, turns invincible for the shield's active time and calls in an Order pack of adds. In
     * Chaos it drops the shield, calls in a Chaos pack and fires fanned bullet volleys until the
     * state changes. The two phases share extraBullets: it grows during Order, from a timer in
     * Update and from the shield's parry callback, and each Chaos volley spends one. Start
     * lengthens the StateManager state duration, and OnDestroy puts it back.
     */
    using System.Collections;
    using System.Collections.Generic;
    using Game.Abilities;
    using Game.Player;
    using Game.Util.Colors;
    using Levels;
    using UnityEngine;
    using UnityEngine.VFX;

    namespace Game.Enemies.Types
    {
        public class BossEnemy : EnemyEntity
        {
            /// <summary>
            /// The shield is created in ActivateShield, and Update, ChaosBehavior and OnDestroy
            /// destroy it.
            /// </summary>
            [Header("FullShield")]
            public AbilityUtility.InstantiateSettings shieldInstantiate;
            public FullShield.ShieldSettings shieldSettings;
            private GameObject _shield;

            /// <summary>
            /// Which of these two packs is spawned depends on the boss state when CallReinforcement
            /// finishes waiting.
            /// </summary>
            [Header("Adds")] [SerializeField] private Pack _addsPackOrder;
            [SerializeField] private Pack _addsPackChaos;
            /// <summary>
            /// Set once a pack is spawned; Update then watches the level's enemy count to drop the
            /// shield.
            /// </summary>
            private bool _packSpawned;
            
            [Header("Bullet")]
            [SerializeField] private AbilityUtility.InstantiateSettings bulletInstantiate;
            [SerializeField] private BasicBullet.BulletSettings bulletSettings;
            [SerializeField] private float _activationFlashDuration = 0.1f;
            [SerializeField] private float _activationTime = 0.5f;
            
            [SerializeField] private float aps = 1.0f / 3.0f; // attacks per second (note there will be MULTIPLE attacks)
            /// <summary>
            /// Period in seconds of the Order-phase bonus; _currentIncrementTimer counts down from
            /// it.
            /// </summary>
            private float _bulletIncrementTimer = 2f;
            private float _currentIncrementTimer = 2f;
            public int extraBulletsIncrement = 1;
            
            public Transform center;
            
            [Header("Animations")]
            public Transform attackRotor;

            /// <summary>
            /// Extra bullets per volley on top of the base three; Order adds to it and each Chaos
            /// volley takes one away.
            /// </summary>
            public int extraBullets;

            public ParticleSystem moreAttacksVisualizer;

            protected override void Start()
            {
                base.Start();
                
                // Lengthens each state to 12.5 seconds while the boss lives; OnDestroy sets 5
                // seconds back.
                StateManager.inst.SetStateDuration(12.5f);

                ColorManager colorManager = ColorManager.inst;

                if (colorManager)
                {
                    // Special color 0 tints the core, the extra-attack particles and the lightning
                    // effect alike; the shield uses special color 1.
                    Color newEmissionColor = colorManager.GetSpecialColor(0);

                    Renderer centerRenderer = center.GetComponent<Renderer>();
                    centerRenderer.material.color = newEmissionColor;
                    centerRenderer.material.SetColor("_EmissionColor", newEmissionColor);


                    var main = moreAttacksVisualizer.main;
                    main.startColor = newEmissionColor;

                    foreach (Material material in moreAttacksVisualizer.GetComponent<ParticleSystemRenderer>()
                                 .materials)
                    {
                        material.color = newEmissionColor;
                        material.SetColor("_EmissionColor", newEmissionColor);
                    }

                    transform.Find("CoreLightning").GetComponent<VisualEffect>().SetVector4("_Color", new Vector4(newEmissionColor.r, newEmissionColor.g, newEmissionColor.b, newEmissionColor.a));
                }
            }

            private void OnDestroy()
            {
                StateManager.inst.SetStateDuration(5f);
                Destroy(_shield);
            }

            private void Update()
            {
                // Once the adds are nearly cleared (one enemy or none left in the level list), the
                // shield is removed early and the flag is cleared so this runs only once per pack.
                if (_packSpawned && LevelManager.inst.enemyInstances.Count <= 1)
                {
                    Destroy(_shield);
                    _packSpawned = false;
                }
                
                if (state == State.Order)
                {
                    _currentIncrementTimer -= Time.deltaTime;

                    // With the default 2-second period, each 2 seconds of Order adds
                    // extraBulletsIncrement to extraBullets, which feeds the next Chaos volleys.
                    if (_currentIncrementTimer < 0)
                    {
                        ParriedBullet();
                        Debug.Log("what");
                        _currentIncrementTimer = _bulletIncrementTimer;
                    }
                }
                
                UpdateAnimations();
            }

            protected override void OrderBehavior()
            {
                ActivateShield();
                StartCoroutine(CallReinforcement());
            }

            private void ActivateShield()
            {
                // Spawned half a unit above the boss and scaled uniformly by the shield radius.
                _shield = Instantiate(shieldInstantiate.prefab, transform.position + Vector3.up * 0.5f, Quaternion.identity);
                
                _shield.transform.localScale = Vector3.one * shieldSettings.radius;
                // ParriedBullet is handed to the shield as its callback, so the shield can also
                // raise extraBullets.
                _shield.GetComponent<FullShield>().SetShield(shieldSettings, transform, gameObject.layer, ParriedBullet);

                ColorManager colorManager = ColorManager.inst;
                
                if (colorManager)
                {
                    Color newEmissionColor = colorManager.GetSpecialColor(1);
                    _shield.GetComponent<Renderer>().material.color = newEmissionColor;
                    _shield.GetComponent<Renderer>().material.SetColor("_EmissionColor", newEmissionColor);
                }
                
                if (_shield != null && state == State.Order) //extra check in case monster died or chaos happened
                {
                    _shield.GetComponent<Renderer>().enabled = true;

                    // The boss sits on the Invincible layer for the shield's active time.
                    StartCoroutine(Invincibility(shieldSettings.activeTime));
                    
                    // Registering the shield as an enemy projectile puts it in the level's
                    // projectile list.
                    LevelManager.inst.enemyProjectiles.Add(_shield.transform);
                }
            }
            
            private IEnumerator CallReinforcement()
            {
                // Polls every 0.2 seconds until a StateManager exists and is no longer in an Order
                // transition, so adds do not appear mid-transition.
                while (StateManager.inst == null || StateManager.inst.TransitionStatus == StateManager.Transition.Order)
                {
                    yield return new WaitForSeconds(0.2f);
                }

                yield return new WaitForSeconds(0.1f);

                // The pack is picked from the state at spawn time, not the state when the
                // coroutine started.
                LevelManager.inst.SpawnPack(state == State.Chaos ? _addsPackChaos : _addsPackOrder, true);

                _packSpawned = true;
            }

            private IEnumerator Invincibility(float timer)
            {
                GameObject go = gameObject;
                int prevLayer = go.layer;
                // The previous layer is restored when the timer ends, so collisions that depend on
                // the layer come back.
                go.layer = (int)AbilityUtility.HitLayer.Invincible;
            
                yield return new WaitForSeconds(timer);
            
                go.layer = prevLayer;
            }

            protected override void ChaosBehavior()
            {
                if (_shield != null)
                {
                    Destroy(_shield);
                }

                // Both coroutines run side by side; ShootBullets stops by itself once the state
                // leaves Chaos.
                StartCoroutine(ShootBullets());
                StartCoroutine(CallReinforcement());
            }

            IEnumerator ShootBullets()
            {
                while (state == State.Chaos)
                {
                    // Volleys are centred on world -Z rather than aimed at the player.
                    Vector3 playerDirectionToDef = Vector3.back;
                    
                    int totalBullets = extraBullets + 3;
                    // evenBullets drops an odd count by one so the spacing divides the 120-degree
                    // arc evenly; for example 3 bullets give a 60-degree gap and 4 bullets give a
                    // 30-degree gap.
                    int evenBullets = totalBullets % 2 == 1 ? totalBullets - 1 : totalBullets;
                    
                    float totalGapAngle = 120;
                    float gapAngle = totalGapAngle/evenBullets;
                    
                    for (int i = 0; i < totalBullets; i++)
                    {
                        // Odd counts span the whole arc: 3 bullets fly at -60, 0 and 60 degrees.
                        // Even counts shift by half a gap to stay symmetric: 4 bullets fly at -45,
                        // -15, 15 and 45 degrees.
                        Quaternion rotation = Quaternion.Euler(0, -totalGapAngle/2 + gapAngle * i + (totalBullets == evenBullets? gapAngle/2 : 0), 0);
                        SpawnBullet(rotation * playerDirectionToDef);
                    }

                    // Each volley spends one stored extra bullet, so the fan shrinks back toward
                    // three bullets over time.
                    if (extraBullets > 0)
                    {
                        extraBullets--;
                    }
                    // With the default aps of 1/3, volleys come three seconds apart; the state is
                    // checked again only after this wait.
                    yield return new WaitForSeconds(1.0f/aps);
                }
            }

            void SpawnBullet(Vector3 direction)
            {
                GameObject bullet = Instantiate(bulletInstantiate.prefab);
                bullet.transform.parent = LevelManager.inst.projectileHolder;
                
                Vector3 pos = transform.position + direction * bulletInstantiate.distanceToShooter;
                // The bullet height is snapped to the player's Y so the bullet travels in the
                // player's plane.
                bullet.transform.position =  new Vector3(pos.x, PlayerEntity.inst.transform.position.y, pos.z);
                
                bullet.transform.rotation = Quaternion.Euler(BasicBullet.DirectionToEuler(direction));

                LevelManager.inst.enemyProjectiles.Add(bullet.transform);
                
                bullet.GetComponent<BasicBullet>().SetBullet(bulletSettings, hs);
            }

            private void UpdateAnimations()
            {
                if (state == State.Chaos)
                {
                    // Spins the rotor at 90/aps degrees per second, which is 270 degrees per
                    // second at the default rate.
                    attackRotor.Rotate(0, 0,  90/aps * Time.deltaTime);
                }
            }

            public override void ApplyDifficultyScaling(float statScaling, float speedScaling)
            {
                base.ApplyDifficultyScaling(statScaling, speedScaling);
                // Damage is rounded up, so 3 damage at a scaling of 1.5 becomes 5.
                bulletSettings.damage = Mathf.CeilToInt(bulletSettings.damage * statScaling);
            }

            public void ParriedBullet()
            {
                // The visualizer is played once for each bullet added.
                extraBullets += extraBulletsIncrement;
                for (int i = 0; i < extraBulletsIncrement; ++i)
                {
                    moreAttacksVisualizer.Play();
                }
            }
        }
    }
