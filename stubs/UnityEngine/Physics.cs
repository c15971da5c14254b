// Stand-in for Unity's physics (Unity is not served by any registry): box, sphere and capsule
// colliders (boxes are axis-aligned), rigidbodies that fall, land and sleep, OverlapSphere, and the
// trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics with plain shape tests. Each collider reports a Shape, and
    /// Physics.Step moves the awake non-kinematic rigidbodies, then tests the pairs of colliders.
    /// It sends trigger and collision messages through Engine by comparing this step's pairs with
    /// the last step's.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        internal virtual Shape Shape => default;
    }

    /// <summary>A box's world bounds, or a round shape: a segment and a radius around it.</summary>
    internal struct Shape
    {
        public bool IsBox;
        public Vector3 Min, Max, A, B;
        public float Radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override Shape Shape
        {
            get
            {
                // Rotation moves the centre but never turns the box, unlike Unity's box collider,
                // which follows the transform's rotation.
                var c = transform.TransformPoint(center);
                var half = Vector3.Scale(size, transform.lossyScale) / 2;
                half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
                return new Shape { IsBox = true, Min = c - half, Max = c + half };
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape Shape
        {
            get
            {
                var c = transform.TransformPoint(center);
                var s = transform.lossyScale;
                return new Shape { A = c, B = c, Radius = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)) };
            }
        }
    }

    /// <summary>Upright: its segment runs along the world's y axis.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.up;
        public float radius = 0.5f, height = 2;

        /// <summary>
        /// Neither the transform's scale nor its rotation affects radius or height, unlike Unity,
        /// which scales the capsule and orients it with the transform.
        /// </summary>
        internal override Shape Shape
        {
            get
            {
                var c = transform.TransformPoint(center);
                var half = Mathf.Max(0, height / 2 - radius) * Vector3.up;
                return new Shape { A = c - half, B = c + half, Radius = radius };
            }
        }
    }

    /// <summary>Unity's character controller: a collider that reports the velocity it moves at.</summary>
    public class CharacterController : CapsuleCollider
    {
        /// <summary>
        /// Settable here, whereas Unity's character controller exposes velocity as read-only and
        /// derives from Collider rather than CapsuleCollider.
        /// </summary>
        public Vector3 velocity { get; set; }
    }

    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true, isKinematic;
        public Vector3 velocity, angularVelocity;
        internal bool Sleeping;
        float _restTime;

        public void AddForce(Vector3 force, ForceMode mode) { velocity += force / mass; Sleeping = false; }
        /// <summary>
        /// Divides by mass and ignores mode, unlike Unity, which applies torque through the body's
        /// inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += torque / mass; Sleeping = false; }
        public bool IsSleeping() => Sleeping;

        internal void Simulate(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
            var grounded = false;
            foreach (var own in GetComponentsInChildren<Collider>().Where(c => !c.isTrigger))
            {
                foreach (var other in Physics.Solid().Where(o => o.attachedRigidbody != this))
                {
                    if (!Physics.Contact(own.Shape, other.Shape, out var normal, out var depth) || depth <= 0) continue;
                    transform.position += normal * depth;
                    velocity -= normal * Mathf.Min(0, Vector3.Dot(velocity, normal));
                    grounded |= normal.y > 0.7f;
                }
            }
            if (grounded)
            {
                velocity *= Mathf.Max(0, 1 - 8 * dt);
                angularVelocity *= Mathf.Max(0, 1 - 8 * dt);
            }
            _restTime = velocity.magnitude < 0.1f && (grounded || !useGravity) ? _restTime + dt : 0;
            if (_restTime > 0.3f)
            {
                Sleeping = true;
                velocity = angularVelocity = Vector3.zero;
            }
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public static class Physics
    {
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> _triggers = new HashSet<(Collider, Collider)>(), _collisions = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> All() => Object.FindObjectsOfType<Collider>();
        internal static IEnumerable<Collider> Solid() => All().Where(c => !c.isTrigger);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var sphere = new Shape { A = position, B = position, Radius = radius };
            return All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Contact(sphere, c.Shape, out _, out var depth) && depth >= 0).ToArray();
        }

        internal static void Step(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>().Where(r => !r.isKinematic && !r.Sleeping).ToArray()) rb.Simulate(dt);

            var colliders = All().ToArray();
            var triggers = new HashSet<(Collider, Collider)>();
            var collisions = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    var (ra, rb) = (a.attachedRigidbody, b.attachedRigidbody);
                    if (ra != null && ra == rb || ra == null && rb == null || !Contact(a.Shape, b.Shape, out _, out var depth)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (depth >= 0) triggers.Add((a, b));
                    }
                    else if (ra != null && !ra.isKinematic || rb != null && !rb.isKinematic)
                    {
                        collisions.Add((a, b));
                    }
                }
            }
            foreach (var pair in triggers) SendBoth(pair, _triggers.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", false);
            foreach (var pair in _triggers.Where(p => !triggers.Contains(p) && p.Item1 && p.Item2)) SendBoth(pair, "OnTriggerExit", false);
            // Only OnCollisionEnter is sent, whereas Unity also sends OnCollisionStay and
            // OnCollisionExit.
            foreach (var pair in collisions.Where(p => !_collisions.Contains(p))) SendBoth(pair, "OnCollisionEnter", true);
            (_triggers, _collisions) = (triggers, collisions);
        }

        static void SendBoth((Collider a, Collider b) pair, string message, bool collision)
        {
            Engine.Send(pair.a.gameObject, message, collision ? new Collision { collider = pair.b } : (object)pair.b);
            Engine.Send(pair.b.gameObject, message, collision ? new Collision { collider = pair.a } : (object)pair.a);
        }

        /// <summary>Whether a and b come within 0.02 of each other; the normal points from b to a, and a
        /// positive depth is how far a must move along it to stop overlapping.</summary>
        internal static bool Contact(Shape a, Shape b, out Vector3 normal, out float depth)
        {
            normal = Vector3.up;
            if (a.IsBox && b.IsBox)
            {
                depth = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    var up = Get(b.Max, axis) - Get(a.Min, axis);
                    var down = Get(a.Max, axis) - Get(b.Min, axis);
                    if (Mathf.Min(up, down) < depth)
                    {
                        depth = Mathf.Min(up, down);
                        normal = Axis(axis, up < down ? 1 : -1);
                    }
                }
                return depth >= -0.02f;
            }
            if (a.IsBox)
            {
                var hit = Contact(b, a, out normal, out depth);
                normal = -normal;
                return hit;
            }
            Vector3 p, q;
            var radius = a.Radius;
            if (b.IsBox)
            {
                p = (a.A + a.B) / 2;
                q = p;
                for (int i = 0; i < 4; i++)
                {
                    q = Vector3.Min(Vector3.Max(p, b.Min), b.Max);
                    p = ClosestOnSegment(a.A, a.B, q);
                }
                if ((p - q).sqrMagnitude < 1e-10f)
                {
                    depth = float.PositiveInfinity;
                    for (int axis = 0; axis < 3; axis++)
                    {
                        var up = Get(b.Max, axis) - Get(p, axis);
                        var down = Get(p, axis) - Get(b.Min, axis);
                        if (Mathf.Min(up, down) < depth)
                        {
                            depth = Mathf.Min(up, down);
                            normal = Axis(axis, up < down ? 1 : -1);
                        }
                    }
                    depth += radius;
                    return true;
                }
            }
            else
            {
                ClosestBetweenSegments(a.A, a.B, b.A, b.B, out p, out q);
                radius += b.Radius;
            }
            var between = p - q;
            var distance = between.magnitude;
            normal = distance > 1e-5f ? between / distance : Vector3.up;
            depth = radius - distance;
            return depth >= -0.02f;
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 Axis(int axis, int sign) => (axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward) * sign;

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            var len = ab.sqrMagnitude;
            return len < 1e-10f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        static void ClosestBetweenSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            c1 = p1;
            c2 = ClosestOnSegment(p2, q2, c1);
            for (int i = 0; i < 4; i++)
            {
                c1 = ClosestOnSegment(p1, q1, c2);
                c2 = ClosestOnSegment(p2, q2, c1);
            }
        }
    }
}
