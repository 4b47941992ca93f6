// Stand-in for Unity's physics: box-shaped colliders, raycasts, overlaps, triggers, rigidbodies and the character controller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// The world box of the collider.
        public virtual Bounds bounds => Physics.WorldBox(transform, Vector3.zero, Vector3.one);

        internal bool Usable => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Physics.WorldBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        /// <summary>
        /// Treated as a box of side 2 × radius that turns with the transform, for bounds, raycasts
        /// and contacts alike. Unity's sphere bounds do not change with rotation, and its queries
        /// use the round shape.
        /// </summary>
        public override Bounds bounds => Physics.WorldBox(transform, center, Vector3.one * (2 * radius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public override Bounds bounds => Physics.WorldBox(transform, center, new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius));
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh != null) return Physics.WorldBox(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
                var r = GetComponent<Renderer>();
                return r != null ? r.bounds : base.bounds;
            }
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public Vector3 point { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    /// <summary>
    /// Moves and stops at solid colliders it did not already touch, reporting each to OnControllerColliderHit.
    /// </summary>
    public class CharacterController : CapsuleCollider
    {
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Moves one axis at a time (x, then y, then z). An axis step that would newly touch a
        /// solid is undone entirely, so the controller stops short of the contact. Unity's capsule
        /// sweep instead moves up to the contact and slides along it.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var start = transform.position;
            var flags = CollisionFlags.None;
            for (var axis = 0; axis < 3; axis++)
            {
                if (motion[axis] == 0) continue;
                var before = Physics.Solids(this).ToList();
                var step = Vector3.zero;
                step[axis] = motion[axis];
                transform.position += step;
                var blocking = Physics.Solids(this).Where(c => !before.Contains(c)).ToList();
                if (blocking.Count == 0) continue;
                transform.position -= step;
                flags |= axis == 1 ? (motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
                foreach (var c in blocking)
                    gameObject.SendMessage("OnControllerColliderHit",
                        new ControllerColliderHit {collider = c, moveDirection = motion.normalized, point = c.bounds.center},
                        SendMessageOptions.DontRequireReceiver);
            }

            velocity = (transform.position - start) / Mathf.Max(Time.deltaTime, 1e-4f);
            // Also counts as grounded when a collider's box lies within 0.1 below this one's box,
            // even with no Below hit in this move. Unity takes isGrounded only from the last
            // Move's collisions.
            isGrounded = (flags & CollisionFlags.Below) != 0 || Physics.Raycast(bounds.center, Vector3.down, bounds.extents.y + 0.1f);
            return flags;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    /// <summary>
    /// Forces change velocity, velocity moves non-kinematic bodies, drag slows them, gravity pulls them down.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        private static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += Change(force, mode, mass);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>
        /// The change is divided by mass, where Unity scales torque by the body's inertia tensor.
        /// Angular velocity is also never turned into rotation in Step.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) angularVelocity += Change(torque, mode, mass);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) =>
            AddTorque(transform.rotation * new Vector3(x, y, z), mode);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            t.World(out var pos, out var rot, out var scale);
            var c = pos + rot * Vector3.Scale(scale, center);
            var e = Vector3.zero;
            for (var i = 0; i < 3; i++)
            {
                var axis = Vector3.zero;
                axis[i] = size[i] * scale[i] / 2;
                var a = rot * axis;
                e += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
            }

            return new Bounds(c, e * 2);
        }

        private static List<Collider> Colliders()
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled).ToList();
        }

        /// Solid colliders outside this one's own object tree that its box touches.
        internal static IEnumerable<Collider> Solids(Collider self)
        {
            var box = self.bounds;
            var root = self.transform.root;
            return Colliders().Where(c => !c.isTrigger && c.bounds.Intersects(box) && c.transform.root != root).ToList();
        }

        private static bool Slab(Ray ray, Bounds b, out float t, out Vector3 normal)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            normal = Vector3.zero;
            for (var i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        t = 0;
                        return false;
                    }

                    continue;
                }

                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                var n = Vector3.zero;
                n[i] = t1 < t2 ? -1 : 1;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = n;
                }

                tMax = Mathf.Min(tMax, t2);
            }

            t = tMin;
            return tMin <= tMax && tMin >= 0;
        }

        /// <summary>
        /// Hits each enabled collider's world box, triggers included, rather than its true shape.
        /// The result is sorted nearest first, where Unity leaves the order undefined.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Slab(ray, c.bounds, out var t, out var n) && t <= maxDistance)
                    hits.Add(new RaycastHit {point = ray.GetPoint(t), normal = n, distance = t, collider = c});
            }

            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray, out _, maxDistance, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out _, (end - start).magnitude, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
                                          (Vector3.Max(c.bounds.min, Vector3.Min(position, c.bounds.max)) - position).magnitude <= radius).ToArray();
        }

        private static void Message(Collider target, string name, object arg)
        {
            target.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            var body = target.attachedRigidbody;
            if (body != null && body.gameObject != target.gameObject)
                body.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// Once a frame: bodies fall and move, then touching pairs with a trigger get OnTriggerEnter and OnTriggerExit.
        internal static void Step()
        {
            var dt = Time.fixedDeltaTime * Time.timeScale;
            var all = Colliders().Select(c => (c, b: c.bounds)).ToList();
            foreach (var body in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                if (body.isKinematic || !body.useGravity && body.velocity == Vector3.zero || !body.gameObject.activeInHierarchy) continue;
                var own = body.GetComponentsInChildren<Collider>();
                var boxes = own.Where(c => !c.isTrigger && c.enabled).Select(c => (c, b: c.bounds)).ToList();
                // A body with no collider of its own is a point at its position.
                if (boxes.Count == 0) boxes.Add((null, new Bounds(body.transform.position, Vector3.zero)));
                var solids = all.Where(x => !x.c.isTrigger && !own.Contains(x.c)).ToList();
                var falling = body.velocity.y < 0;
                if (body.useGravity) body.velocity += gravity * dt;
                // A solid right below the body holds it up, and a body that was falling has landed on it.
                var contacts = (from o in boxes from s in solids
                    where s.b.max.y <= o.b.center.y && s.b.Intersects(new Bounds(o.b.center + Vector3.down * 0.01f, o.b.size))
                    select (t: 0f, c: o.c, other: s.c)).ToList();
                if (body.velocity.y < 0 && contacts.Count > 0)
                    body.velocity.y = 0;
                if (!falling) contacts.Clear();
                body.velocity *= Mathf.Max(0, 1 - body.drag * dt);
                if (body.velocity == Vector3.zero && contacts.Count == 0) continue;
                // The body stops where it first starts to touch a solid collider on its way.
                var move = body.velocity * dt;
                foreach (var (c, b) in boxes)
                foreach (var (other, ob) in solids)
                    if (!ob.Intersects(b) && Slab(new Ray(b.center, move), new Bounds(ob.center, ob.size + b.size), out var t, out _) && t <= move.magnitude)
                        contacts.Add((t, c, other));
                if (contacts.Count == 0)
                {
                    body.transform.position += move;
                    continue;
                }

                // Any contact stops the whole body: velocity becomes zero, with none of the
                // sliding or bounce Unity's solver would give.
                var first = contacts.Min(x => x.t);
                body.transform.position += move.normalized * first;
                var v = body.velocity;
                body.velocity = Vector3.zero;
                foreach (var (_, c, other) in contacts.Where(x => x.t <= first + 1e-4f && x.c != null))
                {
                    Message(c, "OnCollisionEnter", new Collision {collider = other, relativeVelocity = v});
                    Message(other, "OnCollisionEnter", new Collision {collider = c, relativeVelocity = -v});
                }
            }

            // Trigger pairs are found between any two colliders, even with no Rigidbody on either,
            // and only Enter and Exit are sent. Unity needs a Rigidbody on one side and also sends
            // OnTriggerStay each frame.
            var now = new HashSet<(Collider, Collider)>();
            foreach (var (t, tb) in all.Where(x => x.c.isTrigger))
            foreach (var (c, cb) in all)
            {
                if (c == t || !tb.Intersects(cb) || c.transform.root == t.transform.root) continue;
                var key = t.GetInstanceID() < c.GetInstanceID() ? (t, c) : (c, t);
                now.Add(key);
            }

            foreach (var pair in now.Where(p => !Touching.Contains(p)).ToList())
            {
                if (!pair.Item1.Usable || !pair.Item2.Usable) continue;
                Message(pair.Item1, "OnTriggerEnter", pair.Item2);
                if (pair.Item2.Usable && pair.Item1.Usable) Message(pair.Item2, "OnTriggerEnter", pair.Item1);
            }

            foreach (var pair in Touching.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Item1.Usable && pair.Item2.Usable)
                {
                    Message(pair.Item1, "OnTriggerExit", pair.Item2);
                    Message(pair.Item2, "OnTriggerExit", pair.Item1);
                }
            }

            Touching.Clear();
            Touching.UnionWith(now);
        }
    }
}
