/*
 * Runs the base laser loop while active and, each frame once initialized, follows the shooter's
 * position and facing unless the settings pin the position or take the direction from
 * UpdateDirection.
 */
using UnityEngine;

namespace Game.Abilities.Lasers
{
    public class DirectionalLaser : Laser
    {
        protected override void _CustomActivate()
        {
            StartCoroutine(_LaserLoop());
        }

        protected override void _CustomDeactivate()
        {
            // Coroutines are stopped only while the component still exists; CustomReset runs in
            // both cases.
            if (this != null && gameObject != null) StopAllCoroutines();
            CustomReset();
        }

        public void UpdateDirection(Vector3 dir)
        {
            transform.forward = dir;
        }

        public void UpdateDistance(float dist)
        {
            _settings.length = dist;
        }

        private void Update()
        {
            if (!initialized) return;
            if (!_settings.staticPosition) transform.position = _shooter.transform.position;
            if (!_settings.useCustomDirection) transform.forward = _shooter.transform.forward;
        }
    }
}
