/*
 * Draws a growing ground marker from a bar along x and a pair of bars along z under one holder,
 * optionally turning toward a target as it grows. Initialize supplies the settings and a
 * completion callback, and Activate shows the pieces and starts growth. Update then scales the
 * chosen axes each frame until they reach the target scale, stops, and calls the callback once.
 * Deactivate hides the pieces and restores the base layout so the marker can be reused.
 */
using System;
using UnityEngine;

namespace Game.Effects
{
    public class GroundMarker : MonoBehaviour
    {
        /// <summary>
        /// both grows x and z together, x or z grows only that axis, xz finishes x before z, and zx
        /// finishes z before x.
        /// </summary>
        public enum ScaleMode
        {
            both,
            x, 
            z,
            xz,
            zx
        }
        
        [Serializable]
        public struct GroundMarkerSettings
        {
            public bool rotateTowardsTarget;
            public Transform target;
            public float rotationSpeed;
            public ScaleMode scaleMode;
            public Vector3 targetScale;
            public Vector3 scaleSpeed;
        }
        
        [SerializeField] private GroundMarkerSettings _settings;
        public Transform markerX;
        public Transform markerZ1;
        public Transform markerZ2;
        public Transform markerZHolder;
        [SerializeField] private Vector3 currentScale = Vector3.one;

        public Vector3 markerXbase = new (0, 0, 0.875f);
        public Vector3 markerZbase = new (0.375f, 0, 0.5f);
        public bool active;

        private Action<GroundMarker> callback;

        public void Initialize(Action<GroundMarker> callback, GroundMarkerSettings settings)
        {
            this.callback = callback;
            _settings = settings;
        }

        /// <summary>
        /// Does not reset the layout, so a marker that already grew keeps its size unless
        /// Deactivate or ResetMarker ran first.
        /// </summary>
        public void Activate()
        {
            markerX.gameObject.SetActive(true);
            markerZHolder.gameObject.SetActive(true);
            active = true;
        }

        public void Deactivate()
        {
            active = false;
            ResetMarker();
            markerX.gameObject.SetActive(false);
            markerZHolder.gameObject.SetActive(false);
        }

        public void ResetMarker()
        {
            currentScale = Vector3.one;
            markerZHolder.localScale = Vector3.one;
            markerZ1.localPosition = new Vector3(-1 * markerZbase.x, markerZbase.y, markerZbase.z);
            markerZ2.localPosition = markerZbase;
            markerX.localPosition = markerXbase;
            markerX.localScale = new Vector3(1, markerX.localScale.y, markerX.localScale.z);
        }

        void Update()
        {
            if (active)
            {
                if (_settings.rotateTowardsTarget)
                {
                    // Needs a target; the direction is flattened so the marker only turns about
                    // the vertical axis, and the lerp eases the turn over several frames.
                    Vector3 direction = _settings.target.position - transform.position;
                    direction.y = 0;
                    transform.forward = Vector3.Lerp(transform.forward, direction.normalized, Time.deltaTime * _settings.rotationSpeed);
                }
                
                // Growth starts from a scale of one, so a target of one or less on a checked axis
                // completes on the first frame; the callback is invoked without a null check, so
                // Initialize must have supplied one.
                switch (_settings.scaleMode)
                {
                    default:
                        break;
                    case ScaleMode.both:
                        ScaleX();
                        ScaleZ();
                        if (currentScale.x >= _settings.targetScale.x &&
                            currentScale.z >= _settings.targetScale.z)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;
                    case ScaleMode.x:
                        ScaleX();
                        if (currentScale.x >= _settings.targetScale.x)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;
                    case ScaleMode.z:
                        ScaleZ();
                        if (currentScale.z >= _settings.targetScale.z)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;
                    // In xz, z only starts growing once x has reached its target, so checking z
                    // alone shows both are done; zx mirrors this with the axes swapped.
                    case ScaleMode.xz:
                        ScaleX();
                        if (currentScale.x >= _settings.targetScale.x)
                        {
                            ScaleZ();
                        }
                        if (currentScale.z >= _settings.targetScale.z)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;
                    case ScaleMode.zx:
                        ScaleZ();
                        if (currentScale.z >= _settings.targetScale.z)
                        {
                            ScaleX();
                        }
                        if (currentScale.x >= _settings.targetScale.x)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Stretches the x bar and pushes each z bar out by half the growth so they stay at its
        /// ends: at currentScale.x 3 with the default base, the z bars sit at x = ±(0.375 + 1) =
        /// ±1.375. Each step is speed times frame time, so the last step can overshoot.
        /// </summary>
        private void ScaleX()
        {
            if (currentScale.x < _settings.targetScale.x)
            {
                currentScale.x += Time.deltaTime * _settings.scaleSpeed.x;
                var scale = markerX.localScale;
                scale.x = currentScale.x;
                markerX.localScale = scale;

                var zBasePos = markerZbase;
                zBasePos.x += (currentScale.x - 1) / 2;
                markerZ2.localPosition = zBasePos;
                zBasePos.x *= -1;
                markerZ1.localPosition = zBasePos;
            }
        }

        /// <summary>
        /// Stretches the z bars and moves the x bar to their far end, at z = currentScale.z minus
        /// half the x bar's y scale, e.g. 2 − 0.25/2 = 1.875.
        /// </summary>
        private void ScaleZ()
        {
            if (currentScale.z < _settings.targetScale.z)
            {
                currentScale.z += Time.deltaTime * _settings.scaleSpeed.z;
                var scale = markerZHolder.localScale;
                scale.z = currentScale.z;
                markerZHolder.localScale = scale;

                var xPos = markerX.localPosition;
                xPos.z = currentScale.z - markerX.localScale.y / 2;
                markerX.localPosition = xPos;
            }
        }
    }
}
