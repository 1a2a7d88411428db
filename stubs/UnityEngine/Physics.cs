// Stand-in for Unity's physics (Collider, CharacterController, Rigidbody, Physics.Raycast and the
// collision and trigger messages): axis-aligned unit boxes sized by the object's scale, gravity,
// resting on what lies below, and the enter messages when a pair starts to touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        /// <summary>
        /// Unity returns the world box around the collider's own shape, size and centre; this stub
        /// always gives a box centred on the object's position and sized by its absolute lossy
        /// scale, whatever kind of collider it is.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal bool live => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Moves, stands on what it comes down onto, is stopped sideways by what it comes up against
        /// from the side, and reports each solid collider it touches.
        /// </summary>
        public void Move(Vector3 motion)
        {
            // Unity's Move sweeps the controller's capsule, honours step offset and slope limit
            // and returns CollisionFlags; this stub jumps the box to its new place, then only
            // lifts it onto floors and pushes it back along x, and returns nothing.
            var before = bounds;
            transform.position += motion;
            foreach (var other in Physics.Solids(this))
                if (motion.y <= 0 && Physics.Overlap(bounds, other.bounds, 0) && Physics.Above(before, other.bounds))
                    transform.position += Vector3.up * (other.bounds.max.y - bounds.min.y);
            foreach (var other in Physics.Solids(this))
                if (Physics.Overlap(bounds, other.bounds, 0) && !Physics.Above(before, other.bounds) && (before.max.x <= other.bounds.min.x + 0.01f || before.min.x >= other.bounds.max.x - 0.01f))
                    transform.position += new Vector3(before.center.x < other.bounds.center.x ? other.bounds.min.x - bounds.max.x : other.bounds.max.x - bounds.min.x, 0, 0);
            foreach (var other in Physics.Solids(this))
                if (Physics.Overlap(bounds, other.bounds, 0.01f))
                    Engine.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = other, point = other.bounds.ClosestPoint(bounds.center) });
        }
    }

    /// <summary>
    /// Unity also has Acceleration and VelocityChange; this stub has only these two modes.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.fixedDeltaTime);

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            if (away.magnitude <= explosionRadius) AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Fixed and private here, while Unity's Physics.gravity is a public property that can be
        /// set.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), inside = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray.origin, ray.direction, out _, maxDistance);

        /// <summary>The nearest collider along the ray; one that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            hitInfo.distance = float.MaxValue;
            var d = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (var c in Engine.colliders)
            {
                if (!c.live) continue;
                var b = c.bounds;
                if (b.Contains(origin)) continue;
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + d * near, distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }

        internal static bool Overlap(Bounds a, Bounds b, float tolerance) =>
            a.min.x <= b.max.x + tolerance && a.max.x >= b.min.x - tolerance &&
            a.min.y <= b.max.y + tolerance && a.max.y >= b.min.y - tolerance &&
            a.min.z <= b.max.z + tolerance && a.max.z >= b.min.z - tolerance;

        /// <summary>Came down onto the other box, or sits with its centre above its top: set on it.</summary>
        internal static bool Above(Bounds before, Bounds other) => before.min.y >= other.max.y - 0.05f || before.center.y >= other.max.y;

        internal static List<Collider> Solids(Collider self) =>
            Engine.colliders.Where(c => c != self && c.live && !c.isTrigger).ToList();

        static Rigidbody Body(Collider c)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb != null) return rb;
            }
            return null;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var rb in Engine.bodies.ToArray())
            {
                if (rb.destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                var col = rb.GetComponent<Collider>();
                var before = col != null ? col.bounds : default;
                rb.transform.position += rb.velocity * dt;
                if (col == null || col.isTrigger || !col.live) continue;
                foreach (var other in Solids(col))
                    if (Overlap(col.bounds, other.bounds, 0) && Above(before, other.bounds))
                    {
                        rb.transform.position += Vector3.up * (other.bounds.max.y - col.bounds.min.y);
                        rb.velocity.y = Math.Max(rb.velocity.y, 0);
                    }
            }

            // A trigger message needs a rigidbody or a character controller on one side; a collision
            // message needs a moving rigidbody.
            var live = Engine.colliders.Where(c => c.live).ToList();
            var bodies = live.ToDictionary(c => c, Body);
            // Only enter messages are sent: Unity also sends Stay and Exit messages for collisions
            // and triggers, which this stub never does.
            var nowTouching = new HashSet<(Collider, Collider)>();
            var nowInside = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = bodies[a], rb = bodies[b];
                    if (a.isTrigger || b.isTrigger)
                    {
                        if ((ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) || !Overlap(a.bounds, b.bounds, 0)) continue;
                        nowInside.Add((a, b));
                        if (!inside.Contains((a, b))) Both(a, b, "OnTriggerEnter", b, a);
                    }
                    else if (((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic)) && Overlap(a.bounds, b.bounds, 0.02f))
                    {
                        nowTouching.Add((a, b));
                        if (!touching.Contains((a, b))) Both(a, b, "OnCollisionEnter", new Collision { collider = b }, new Collision { collider = a });
                    }
                }
            inside = nowInside;
            touching = nowTouching;
        }

        static void Both(Collider a, Collider b, string message, object toA, object toB)
        {
            Engine.Send(a.gameObject, message, toA);
            if (b.live) Engine.Send(b.gameObject, message, toB);
        }

        internal static void Reset()
        {
            touching.Clear();
            inside.Clear();
        }
    }
}
