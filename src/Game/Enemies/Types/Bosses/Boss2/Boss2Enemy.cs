using System.Collections;
using System.Collections.Generic;
using Game.Abilities.Lasers;
using Game.Enemies.Movement;
using Levels;
using UnityEngine;
using UnityEngine.VFX;

namespace Game.Enemies.Types.Bosses.Boss2
{
    /// <summary>
    /// Boss that alternates Chaos and Order through BossAI, firing centre, side and pillar lasers
    /// between transitions.
    /// </summary>
    public class Boss2Enemy : EnemyEntity
    {
        #region Attacks

        [Header("Attacks")]
        public List<BossPillar> pillars = new List<BossPillar>();

        private bool goalReached;

        #region Side Lasers

        public Laser.LaserSettings laserSettingsSide;
        public DirectionalLaser laserLeft;
        public DirectionalLaser laserRight;

        #endregion Side Lasers

        #region Central Laser

        public Laser.LaserSettings laserSettingsCenter;
        public DirectionalLaser laserCenter;

        #endregion Central Laser

        #endregion Attacks

        #region Animations

        [Header("Core")]
        public Transform coreOuterRing;
        public Transform coreMediumRing;
        public Transform coreInnerRing;
        public Vector3 coreOuterRingSpeed;
        public Vector3 coreMediumRingSpeed;
        public Vector3 coreInnerRingSpeed;

        [Header("Shutters")]
        public Transform shutterL;
        public Transform shutterR;
        public Transform shutterC;

        [Header("Phases")]
        public Transform centerCover;
        public Transform center;
        public VisualEffect centerOnDeath;

        private bool phase2 = false;

        #endregion Animations

        #region Attack Logic

        protected override void ChaosBehavior()
        {
            StartCoroutine(ChaosAttackPattern());
        }

        private IEnumerator ChaosAttackPattern()
        {
            while (state == State.Chaos) {
                yield return null;
            }
        }
        
        protected override void OrderBehavior()
        {
            StartCoroutine(OrderAttackPattern());
        }

        private IEnumerator OrderAttackPattern()
        {
            while (state == State.Order) {
                yield return null;
            }
        }

        #endregion Attack Logic
        
        private void Update()
        {
            RotateCore();
        }
        
        private void Start()
        {
            base.Start();
            
            // The core cover shader and the phase 2 switch follow every damage event.
            hs.onTakeDamage += UpdatePhaseState;

            laserCenter.Initialize(laserSettingsCenter, hs);
            laserLeft.Initialize(laserSettingsSide, hs);
            laserRight.Initialize(laserSettingsSide, hs);
            // The centre laser points along -z. The side lasers point diagonally inward, left
            // toward +x and right toward -x.
            laserCenter.UpdateDirection(Vector3.back);
            laserLeft.UpdateDirection(new Vector3(1, 0, -1));
            laserRight.UpdateDirection(new Vector3(-1, 0, -1));


            if(LevelManager.inst != null) {
                // The local array hides the field, hence this.pillars below. Pillars already in
                // the list are not added twice.
                Transform[] pillars = LevelManager.inst.levelObjectInstances.FindAll(x => x != null && x.GetComponent<BossPillar>() != null).ToArray();

                if (pillars != null && pillars.Length > 0) {
                    foreach (Transform transform in pillars) {
                        BossPillar bp = transform.GetComponent<BossPillar>();
                        if (!this.pillars.Contains(bp)) {
                            this.pillars.Add(bp);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Use this to activate the boss completely manually, thus bypassing sequence based activation
        /// </summary>
        public void Activate()
        {
            // break all the pillars
            foreach (BossPillar pillar in pillars) {
                // Fracture returns early for pillars already fractured or shattered.
                pillar.Fracture();
            }

            StateManager.inst.Pause();

            StartCoroutine(BossAI());
        }

        public void ReachedGoal()
        {
            goalReached = true;
            Boss2Movement m = GetComponent<Boss2Movement>();
            // Speed is base × (2 − health ratio), e.g. 40/100 health gives 1.6× base. Full health
            // gives 1×.
            m.movementSpeed = (1 - (((float) hs.currentHealth) / hs.maxHealth)) * m.baseMovementSpeed +
                              m.baseMovementSpeed;

            laserCenter.Deactivate();
            laserLeft.Deactivate();
            laserRight.Deactivate();
            if (pillars.Count > 0) {
                foreach (BossPillar pillar in pillars) {
                    pillar.laser.Deactivate();
                }
            }
        }

        private IEnumerator BossAI()
        {
            // This seems to be needed to avoid the Boss transitioning before its actually in place
            yield return null;
            // The first transition always goes to Chaos.
            State nextState = State.Chaos;
            
            while (true) {
                
                // fire the center laser if it's a coin flip
                if (Random.value < 0.5f) {
                    AttackCentralLaser();
                }
                // otherwise fire the side lasers, which will handle their own direction logic
                else {
                    AttackSideLaser();
                }
                
                // ignored if the boss isn't hooked to any pillars
                if (pillars.Count > 0) {
                    AttackPillarLasers();
                }
                
                // wait until the boss reports that it has finished its attack-sequence
                yield return new WaitUntil(() => goalReached);

                // Reset before transitioning so the next WaitUntil waits for a fresh ReachedGoal.
                goalReached = false;
                StateManager.inst.TriggerTransitionTo(nextState);
                StateManager.inst.Unpause();

                // swap to the opposite state
                nextState = (State) ((int) nextState ^ 1);
            }
        }

        private IEnumerator DebugAttackPattern()
        {
            int i = 0;
            int[] patterns = { 0, 1, 5, 6 };
            while (true) {
                yield return new WaitForSeconds(1);
                // Integer overload gives 0 to 3, one index into patterns.
                i = Random.Range(0, 4);
                
                Debug.Log("[Boss 2 Debug]: Debug Attacking in Pattern " + patterns[i]);
                // ignored if the boss isn't hooked to any pillars
                if (pillars.Count > 0) {
                    AttackPillarLasers(patterns[i]);
                }
                
                // fire the center laser if it's a coin flip
                if (Random.value < 0) {
                    Debug.Log("[Boss 2 Debug]: Firing central laser");
                    AttackCentralLaser();
                }
                // otherwise fire the side lasers, which will handle their own direction logic
                else {
                    Debug.Log("[Boss 2 Debug]: Firing side lasers");
                    AttackSideLaser();
                }

                yield return new WaitForSeconds(5);
                Debug.Log("[Boss 2 Debug]: Debug Attack Pattern over. Restarting loop!");
            }
        }

        public void TriggerPillar(int id, int dir)
        {
            // id must be a valid index into pillars. A negative dir triggers a shockwave instead
            // of firing.
            BossPillar pillar = pillars[id];
            if (dir < 0) {
                pillar.TriggerShockwave();
            }
            else {
                pillar.Fire(dir);
            }
        }

        #region Attack Handles

        public void AttackCentralLaser()
        {
            laserCenter.Activate();
        }

        /// <summary>
        /// Sets up and triggers the side lasers according to the input pattern
        /// </summary>
        /// <param name="side">0 == Omni | 1 == Right | -1 == Left</param>
        public void AttackSideLaser(int side = 0)
        {
            // 0 fires both side lasers, a negative side fires only the left one, a positive side
            // only the right one.
            if (side <= 0) {
                laserLeft.Activate();
            }

            if (side >= 0) {
                laserRight.Activate();
            }
        }

        /// <summary>
        /// Sets up and triggers the pillar lasers according to the input pattern or random (if the input is -1)
        /// </summary>
        /// <param name="pattern">
        /// 0 == Cross | 1 == Split Cross | 5 == Clockwise | 6 == Counter-Clockwise | negative input == random pattern
        /// </param>
        public void AttackPillarLasers(int pattern = -1)
        {
            // randomization logic assumes anti-symmetric patterns are listed after symmetric patterns
            if (pattern == -1) {
                // Anti-symmetric patterns are chosen at a 50-50 chance
                if (Random.value < 0.5f) {
                    // Integer overloads, so this gives 0 or 1 here and 5 or 6 below.
                    pattern = Random.Range(0, 2);
                }
                else {
                    // ReSharper disable once MagicNumber | known anti-symmetric patterns
                    pattern = Random.Range(5, 7);
                }
            }

            float medDist = 10f;
            // Roughly 10 × √2, the diagonal reach that matches medDist along the axes. It is used
            // with odd (diagonal) directions.
            float longDist = 14.14f;

            int dir = 0;

            switch (pattern) {
                // all pillars fire in the same direction
                case 0: // cross pattern
                    // randomize which direction is used in this iteration
                    dir = Random.Range(0, 4) * 2;

                    foreach (BossPillar pillar in pillars) {
                        pillar.Fire(dir, medDist);
                    }

                    break;
                // half of the pillars fire one direction, the other half fires another
                case 1: // two cross pattern
                    // pick a random cardinal direction
                    int firstDir = Random.Range(0, 4) * 2;
                    // pick a second direction, which must be different from the first
                    int secondDir = 0;
                    // Redraws until the direction differs. This ends with certainty, since three
                    // of four draws succeed.
                    do {
                        secondDir = Random.Range(0, 4) * 2;
                    }
                    while (secondDir == firstDir);

                    // pick which pillars share the first direction
                    if (Random.value <= 0.5f) {
                        // first direction
                        if (pillars.Count > 0) pillars[0]?.Fire(firstDir, medDist);
                        // Pillars pair up as 0-1 / 2-3 or 0-3 / 1-2. Indices past Count are
                        // skipped and null entries ignored.
                        if (pillars.Count > 1) pillars[1]?.Fire(firstDir, medDist);

                        // second direction
                        if (pillars.Count > 2) pillars[2]?.Fire(secondDir, medDist);
                        if (pillars.Count > 3) pillars[3]?.Fire(secondDir, medDist);
                    }
                    else {
                        // first direction
                        if (pillars.Count > 0) pillars[0]?.Fire(firstDir, medDist);
                        if (pillars.Count > 3) pillars[3]?.Fire(firstDir, medDist);

                        // second direction
                        if (pillars.Count > 1) pillars[1]?.Fire(secondDir, medDist);
                        if (pillars.Count > 2) pillars[2]?.Fire(secondDir, medDist);
                    }

                    break;
                case 5:
                    // Fixed direction sets, with no randomness within patterns 5 and 6.
                    if (pillars.Count > 0) pillars[0]?.Fire(1, longDist);
                    if (pillars.Count > 1) pillars[1]?.Fire(4, medDist);
                    if (pillars.Count > 2) pillars[2]?.Fire(6, medDist);
                    if (pillars.Count > 3) pillars[3]?.Fire(0, medDist);
                    break;
                case 6:
                    if (pillars.Count > 0) pillars[0]?.Fire(1, longDist);
                    if (pillars.Count > 1) pillars[1]?.Fire(7, longDist);
                    if (pillars.Count > 2) pillars[2]?.Fire(5, longDist);
                    if (pillars.Count > 3) pillars[3]?.Fire(3, longDist);
                    break;
                default:
                    Debug.LogError("Pillar laser pattern not implemented!");
                    break;
            }
        }

        #endregion Attack Handles
        
        #region Animation

        public void RotateCore()
        {
            coreOuterRing.Rotate(coreOuterRingSpeed * Time.deltaTime, Space.Self);
            coreMediumRing.Rotate(coreMediumRingSpeed * Time.deltaTime, Space.Self);
            coreInnerRing.Rotate(coreInnerRingSpeed * Time.deltaTime, Space.Self);
        }

        public void ToggleShutters()
        {
            // Each shutter flips its own active state, so shutters that start out of step stay out
            // of step.
            shutterL.gameObject.SetActive(!shutterL.gameObject.activeSelf);
            shutterC.gameObject.SetActive(!shutterC.gameObject.activeSelf);
            shutterR.gameObject.SetActive(!shutterR.gameObject.activeSelf);
        }

        public void UpdatePhaseState(int maxHP, int currentHP) {
            Debug.Log("[Boss 2]: Took damage. Now at " + currentHP + "/" + maxHP);
            // The shader receives the remaining health ratio, from 1 at full health to 0.
            centerCover.GetComponent<Renderer>().material.SetFloat("_damage_ratio", (float) currentHP / maxHP);

            // Runs once, on the first hit that drops health below half, e.g. below 50 of 100.
            if(!phase2 && currentHP < maxHP / 2f) {
                centerCover.gameObject.SetActive(false);
                centerOnDeath.Play();
                phase2 = true;
            }
        }

        #endregion Animation
        public override void ApplyDifficultyScaling(float statScaling, float speedScaling)
        {
            base.ApplyDifficultyScaling(statScaling, speedScaling);
            // The stored settings are multiplied, so repeated calls compound the scaling.
            laserSettingsCenter.dps *= statScaling;
            laserSettingsSide.dps *= statScaling;
            laserCenter.SetDPS(laserSettingsCenter.dps);
            laserLeft.SetDPS(laserSettingsSide.dps);
            laserRight.SetDPS(laserSettingsSide.dps);
        }
    }
}
