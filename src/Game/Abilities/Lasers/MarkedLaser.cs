/*
 * A laser that first shows a ground marker. Activate reveals and starts the marker, and when the
 * marker calls back, the laser hides it, takes the marker's facing as its direction and runs the
 * base phase loop. While the laser is active, LateUpdate holds that direction. Deactivate stops
 * the loop and resets the laser.
 */
using Game.Effects;
using Game.Player;
using Levels;
using UnityEngine;

namespace Game.Abilities.Lasers
{
    public class MarkedLaser : Laser
    {
        private GroundMarker _marker;
        private Vector3 _dir;

        /// <summary>
        /// Hides the base two-argument overload inside this class: it logs a warning and runs the
        /// base setup, leaving _marker unset.
        /// </summary>
        private void Initialize(LaserSettings settings, HealthSystem shooter)
        {
            Debug.LogWarning("Hidden Method Initialize(LaserSettings, HealthSystem) of MarkedLaser has been called. This should not happen!");
            base.Initialize(settings, shooter);
        }

        public void Initialize(LaserSettings settings, HealthSystem shooter, GroundMarker marker, Transform targetOverride = null)
        {
            base.Initialize(settings, shooter);
            
            _marker = marker;
            // The marker turns toward targetOverride or the player and grows to width × length;
            // its x and z scale speed is length over buildup time, so length 10 and buildup 2 give
            // 5 per second.
            var markerSettings = new GroundMarker.GroundMarkerSettings
            {
                rotateTowardsTarget = true,
                target = targetOverride ? targetOverride : PlayerEntity.inst.transform,
                rotationSpeed = _settings.rotationSpeed,
                targetScale = new Vector3(_settings.width, 1, _settings.length),
                scaleSpeed = new Vector3(1,0,1) * _settings.length / _settings.buildupDuration
            };
            
            _marker.Initialize(_ActivateMarkerCallback, markerSettings);
            
            // Kept hidden until _CustomActivate shows it.
            _marker.gameObject.SetActive(false);
        }

        protected override void _CustomActivate()
        {
            _marker.gameObject.SetActive(true);
            _marker.Activate();
        }

        private void _ActivateMarkerCallback(GroundMarker groundMarker)
        {
            groundMarker.Deactivate();
            // The laser's own object is switched on if it was inactive, because Unity cannot start
            // a coroutine on an inactive object.
            groundMarker.gameObject.SetActive(false);

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            
            // Setting active now lets LateUpdate hold the captured direction from the first
            // buildup frame, before _LaserLoop sets active again.
            state = LaserState.active;
            _dir = groundMarker.transform.forward;
            StartCoroutine(_LaserLoop());
        }

        protected override void _CustomDeactivate()
        {
            // Stopping coroutines ends the phase loop in whatever phase it is in; CustomReset then
            // clears the segments and the line.
            StopAllCoroutines();
            CustomReset();
        }

        private void LateUpdate()
        {
            if (state == LaserState.active)
            {
                // Reapplied each LateUpdate, so the beam keeps the direction captured from the
                // marker.
                transform.forward = _dir;
            }
        }
    }
}
