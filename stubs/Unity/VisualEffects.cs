// Stand-in for Unity: the VFX Graph's VisualEffect and the VolumetricLines asset's line behaviour.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.VFX
{
    /// <summary>A visual effect; it only knows whether it is playing and the vectors set on it.</summary>
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

        private bool _isPlaying;

        /// <summary>True between Play and Stop.</summary>
        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        /// <summary>1 while playing, 0 when stopped.</summary>
        public int aliveParticleCount
        {
            get { return _isPlaying ? 1 : 0; }
        }

        public void Play()
        {
            _isPlaying = true;
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        public void SetVector4(string name, Vector4 value)
        {
            _vectors[name] = value;
        }

        /// <summary>The vector set under <paramref name="name"/>, or default(Vector4) if none.</summary>
        public Vector4 GetVector4(string name)
        {
            Vector4 value;
            return _vectors.TryGetValue(name, out value) ? value : default(Vector4);
        }
    }
}

namespace VolumetricLines
{
    /// <summary>A glowing line between two local points; its settings are kept, nothing is drawn.</summary>
    public class VolumetricLineBehavior : MonoBehaviour
    {
        [SerializeField] private Color _lineColor = Color.white;
        [SerializeField] private float _lineWidth = 1f;
        [SerializeField] private Vector3 _startPos = Vector3.zero;
        [SerializeField] private Vector3 _endPos = Vector3.zero;

        public Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; }
        }

        public float LineWidth
        {
            get { return _lineWidth; }
            set { _lineWidth = value; }
        }

        public Vector3 StartPos
        {
            get { return _startPos; }
        }

        public Vector3 EndPos
        {
            get { return _endPos; }
        }

        public void SetStartAndEndPoints(Vector3 startPoint, Vector3 endPoint)
        {
            _startPos = startPoint;
            _endPos = endPoint;
        }
    }
}
