/*
 * An enemy that fires a laser in Chaos and stays passive in Order. Start sets up the laser with
 * its settings, health system and ground marker. ChaosBehavior shows the chaos model, expands its
 * parts, lights the core and starts firing. The firing coroutine re-activates the laser each time
 * it goes inactive. OrderBehavior ends those coroutines, retracts the parts, swaps to the order
 * model and turns the laser off. Update repeats that turn-off every 0.5 s while in Order.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Abilities.Lasers;
using UnityEngine;

namespace Game.Enemies.Types
{
    public class LaserEnemy : EnemyEntity
    {
        #region Core References

        [SerializeField] private Laser.LaserSettings laserSettings;
        public Transform chaosHolder;
        public Transform orderModel;
        public Light chaosCore;
        public Effects.GroundMarker laserMarker;
        public MarkedLaser laser;

        #endregion Core References

        [SerializeField] private float bulletTimer = 3f;

        public List<LocalMover> chaosParts = new List<LocalMover>();

        #region Init
        
        protected override void Start()
        {
            base.Start();
            laser.Initialize(laserSettings, hs, laserMarker, null);
        }
        #endregion Init

        #region Refs
        
        private float _timer = 0.5f;
        
        #endregion Refs

        private void Update()
        {
            // Needed to check in update to deactivate laser when killing mobs.

            _timer -= Time.deltaTime;
            // In Chaos the timer keeps counting down. After a switch to Order, the first repeat
            // turn-off therefore comes one frame later.
            if (_timer < 0 && state == State.Order) { 
                _timer = 0.5f; 
                DeactivateLaser();
            }
        }

        protected override void OrderBehavior()
        {
            // Stopping the coroutines ends LaserRepeatFiring. Without this, the laser would switch
            // itself back on in Order.
            StopAllCoroutines();
            chaosCore.enabled = false;
            foreach (LocalMover localMover in chaosParts)
            {
                localMover.Retract();
            }

            orderModel.gameObject.SetActive(true);
            chaosHolder.gameObject.SetActive(false);
            DeactivateLaser();
        }

        private void ActivateLaser()
        {
            laser.Activate();
            StartCoroutine(LaserRepeatFiring());
        }

        private IEnumerator LaserRepeatFiring()
        {
            while (true) {
                // WaitUntil checks the condition every frame, so the laser refires the frame after
                // it becomes inactive.
                yield return new WaitUntil(() => laser.state == Laser.LaserState.inactive);
                laser.Activate();
            }
        }

        private void DeactivateLaser()
        {
            laser.Deactivate();
        }
        
        protected override void ChaosBehavior()
        {
            orderModel.gameObject.SetActive(false);
            chaosHolder.gameObject.SetActive(true);
            foreach (LocalMover localMover in chaosParts)
            {
                localMover.Expand(0.35f);
            }
            chaosCore.enabled = true;
            ActivateLaser();
        }
        
        public override void ApplyDifficultyScaling(float statScaling, float speedScaling)
        {
            base.ApplyDifficultyScaling(statScaling, speedScaling);
            // The stored setting is scaled and then passed to the laser. For example, a dps of 10
            // at ×1.5 becomes 15.
            laserSettings.dps *= statScaling;
            laser.SetDPS(laserSettings.dps);
        }
    }
}
