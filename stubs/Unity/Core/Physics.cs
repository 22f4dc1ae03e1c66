// Stand-in for Unity: Rigidbody, colliders, trigger messages, the layer collision matrix and RaycastAll (no contact response).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// Velocity is only added to position in Step. There is no gravity, mass or drag, unlike
        /// Unity, where a Rigidbody falls under gravity by default.
        /// </summary>
        public Vector3 velocity;
        public bool isKinematic;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        public bool isTrigger;

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public abstract Bounds bounds { get; }

        /// <summary> Round shapes are upright cylinders in this top-down world: their xz radius, or a negative value for boxes. </summary>
        internal virtual float RoundRadius => -1;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 h = size * 0.5f;
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                    b.Encapsulate(transform.TransformPoint(center + corner));
                }

                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override float RoundRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * RoundRadius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        /// <summary>
        /// Unity's capsule has a direction axis. Here it always stands along local y, and the
        /// object's rotation is ignored.
        /// </summary>
        internal override float RoundRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = RoundRadius;
                float h = Mathf.Max(height * Mathf.Abs(transform.lossyScale.y), 2 * r);
                return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, h, 2 * r));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        /// <summary> The rigidbody's transform where the collider has one, else the collider's. </summary>
        public Transform transform => collider == null ? null : (collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform);
    }

    public static class Physics
    {
        private static readonly bool[,] _ignored = new bool[32, 32];
        private static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignored[layer1, layer2] = ignore;
            _ignored[layer2, layer1] = ignore;
        }

        internal static void Reset()
        {
            Array.Clear(_ignored, 0, _ignored.Length);
            _touching.Clear();
        }

        private static List<Collider> Live()
        {
            return Engine.SceneObjects.Where(go => !go.destroyed && go.activeInHierarchy)
                .SelectMany(go => go.components).OfType<Collider>()
                .Where(c => !c.destroyed && c.enabled).ToList();
        }

        /// <summary> Moves rigidbodies, then sends OnTriggerEnter/OnTriggerExit for pairs that began or stopped overlapping. </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.SceneObjects.Where(go => !go.destroyed && go.activeInHierarchy)
                         .SelectMany(go => go.components).OfType<Rigidbody>().ToList())
            {
                if (!rb.isKinematic)
                {
                    rb.transform.position += rb.velocity * dt;
                }
            }

            List<Collider> live = Live();
            Rigidbody[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] bounds = live.Select(c => c.bounds).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();

            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    // Only pairs with a trigger are tested, and only enter and exit messages are
                    // sent. Unity also sends OnTriggerStay every physics step, and collision
                    // messages for solid pairs.
                    if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] && bodies[i] != null
                        || a.gameObject == b.gameObject || _ignored[a.gameObject.layer, b.gameObject.layer]
                        || !Overlap(a, bounds[i], b, bounds[j]))
                    {
                        continue;
                    }

                    now.Add((a, b));
                    if (!_touching.Contains((a, b)) && !_touching.Contains((b, a)))
                    {
                        entered.Add((a, b));
                    }
                }
            }

            List<(Collider, Collider)> exited = _touching.Where(p => !now.Contains(p) && !now.Contains((p.Item2, p.Item1))
                                                                      && live.Contains(p.Item1) && live.Contains(p.Item2)).ToList();
            _touching.Clear();
            _touching.UnionWith(now);

            foreach ((Collider a, Collider b) in entered)
            {
                Notify(a, b, "OnTriggerEnter");
            }

            foreach ((Collider a, Collider b) in exited)
            {
                Notify(a, b, "OnTriggerExit");
            }
        }

        private static void Notify(Collider a, Collider b, string message)
        {
            Tell(a, b, message);
            Tell(b, a, message);
        }

        private static void Tell(Collider self, Collider other, string message)
        {
            if (self.destroyed || other.destroyed)
            {
                return;
            }

            Engine.SendTo(self.gameObject, message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                Engine.SendTo(rb.gameObject, message, other);
            }
        }

        private static bool Overlap(Collider a, Bounds ab, Collider b, Bounds bb)
        {
            if (!ab.Intersects(bb))
            {
                return false;
            }

            float ra = a.RoundRadius;
            float rb = b.RoundRadius;
            if (ra < 0 && rb < 0)
            {
                // Two boxes count as touching when their world axis-aligned bounds meet, so
                // rotated boxes overlap more often than in Unity, which tests the oriented shapes.
                // Round shapes are likewise treated as upright cylinders rather than spheres or
                // capsules.
                return true;
            }

            if (ra >= 0 && rb >= 0)
            {
                Vector2 d = new Vector2(ab.center.x - bb.center.x, ab.center.z - bb.center.z);
                return d.magnitude <= ra + rb;
            }

            Bounds box = ra < 0 ? ab : bb;
            Vector3 c = ra < 0 ? bb.center : ab.center;
            float r = Mathf.Max(ra, rb);
            float x = Mathf.Clamp(c.x, box.min.x, box.max.x) - c.x;
            float z = Mathf.Clamp(c.z, box.min.z, box.max.z) - c.z;
            return x * x + z * z <= r * r;
        }

        /// <summary>
        /// The default mask includes every layer. Unity's default, Physics.DefaultRaycastLayers,
        /// leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = ~0)
        {
            Vector3 dir = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }

                if (Cast(c, origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c });
                }
            }

            return hits.ToArray();
        }

        /// <summary> Where the ray enters the collider; a ray that starts inside it does not hit it. </summary>
        private static bool Cast(Collider c, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            Bounds b = c.bounds;
            float r = c.RoundRadius;
            // A round collider is cast as a sphere of RoundRadius around its bounds center, so a
            // capsule's height is ignored. A box is cast as its world bounds. Unity tests the
            // exact oriented shapes.
            if (r >= 0)
            {
                Vector3 center = b.center;
                Vector3 m = origin - center;
                float bq = Vector3.Dot(m, dir);
                float cq = Vector3.Dot(m, m) - r * r;
                if (cq <= 0)
                {
                    return false;
                }

                float disc = bq * bq - cq;
                if (disc < 0 || bq > 0)
                {
                    return false;
                }

                distance = -bq - Mathf.Sqrt(disc);
                normal = (origin + dir * distance - center).normalized;
                return true;
            }

            if (b.Contains(origin))
            {
                return false;
            }

            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                float d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
                float hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }

                    continue;
                }

                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }

                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }

                tMax = Mathf.Min(tMax, t2);
            }

            if (tMin > tMax || tMin < 0 || axis < 0)
            {
                return false;
            }

            distance = tMin;
            float sign = (axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z) > 0 ? -1 : 1;
            normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            return true;
        }
    }
}
