// Engine stand-in: plain physics. Rigidbodies integrate their velocity; colliders are boxes,
// spheres, or bounds (capsule, mesh). Overlapping colliders send OnTriggerEnter/Stay/Exit, or for
// solid pairs OnCollisionEnter/Stay/Exit (seeing the bodies' velocities of the impact), after which
// a moving body is pushed out (two dynamic bodies also share an impulse by their masses); rays
// test bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        public bool freezeRotation;
        public bool detectCollisions = true;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public float sleepVelocity;
        internal Vector3? _moveTo;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * dt / mass; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        /// <summary>
        /// The torque is ignored and angularVelocity is never applied in this stub. Unity spins the
        /// body by it.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void MovePosition(Vector3 position) { _moveTo = position; }
        /// <summary>
        /// The rotation is set at once, while MovePosition waits for the next Integrate. Unity
        /// applies both during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
        public bool IsSleeping() { return velocity == Vector3.zero; }

        internal void Integrate(float dt)
        {
            if (_moveTo.HasValue)
            {
                transform.position = _moveTo.Value;
                _moveTo = null;
            }
            if (isKinematic) return;
            // Only drag and the position constraints act in this step. No gravity is added, unlike
            // Unity, where a non-kinematic body with useGravity accelerates by Physics.gravity
            // every step.
            velocity *= Mathf.Clamp01(1f - drag * dt);
            Vector3 v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            transform.position += v * dt;
        }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
        public float dynamicFriction;
        public float staticFriction;
    }

    public abstract class Collider : Component
    {
        internal bool _enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public PhysicMaterial sharedMaterial;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        public abstract Bounds bounds { get; }

        /// <summary>
        /// A sphere's world centre and radius, or null for box-like colliders.
        /// </summary>
        internal virtual bool Sphere(out Vector3 centre, out float radius)
        {
            centre = Vector3.zero;
            radius = 0f;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!Hit(ray, out d) || d > distance) return false;
            hitInfo = Physics.MakeHit(this, ray, d);
            return true;
        }

        internal bool Hit(Ray ray, out float distance)
        {
            Vector3 c;
            float r;
            if (Sphere(out c, out r))
            {
                Vector3 oc = ray.origin - c;
                float b = Vector3.Dot(oc, ray.direction);
                float disc = b * b - (oc.sqrMagnitude - r * r);
                distance = 0f;
                if (disc < 0f) return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f) t = -b + Mathf.Sqrt(disc);
                if (t < 0f) return false;
                // A ray that starts inside the sphere reports a hit at distance 0, so
                // Physics.Raycast built on this reports such colliders. Unity's Physics.Raycast
                // does not detect colliders the ray starts inside.
                distance = oc.sqrMagnitude <= r * r ? 0f : t;
                return true;
            }
            return bounds.IntersectRay(ray, out distance);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Max(b.min, Vector3.Min(b.max, position));
        }

        /// <summary>
        /// A box in world space from a local centre and size.
        /// </summary>
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 half = Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))) * 0.5f;
            Quaternion rot = t.rotation;
            Vector3 c = t.TransformPoint(center);
            Vector3 ax = rot * new Vector3(half.x, 0f, 0f), ay = rot * new Vector3(0f, half.y, 0f), az = rot * new Vector3(0f, 0f, half.z);
            Vector3 ext = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

        public override Bounds bounds { get { return WorldBox(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Sphere(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return true;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c;
                float r;
                Sphere(out c, out r);
                return new Bounds(c, Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * (2f * radius);
                size[direction] = Mathf.Max(height, 2f * radius);
                return WorldBox(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        public override Bounds bounds
        {
            get
            {
                Bounds local = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return WorldBox(local.center, local.size);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;

        static readonly HashSet<int> _ignoredLayers = new HashSet<int>();
        static Dictionary<long, bool> _touching = new Dictionary<long, bool>();
        static readonly Dictionary<long, Collider[]> _pairs = new Dictionary<long, Collider[]>();

        static int LayerKey(int a, int b) { return a < b ? a * 32 + b : b * 32 + a; }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) _ignoredLayers.Add(LayerKey(layer1, layer2));
            else _ignoredLayers.Remove(LayerKey(layer1, layer2));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return _ignoredLayers.Contains(LayerKey(layer1, layer2)); }

        internal static void Reset()
        {
            _ignoredLayers.Clear();
            _touching.Clear();
            _pairs.Clear();
        }

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in Engine.FindObjects(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c._enabled) list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// Whether two colliders overlap; for solid pairs also the normal pointing from b to a and
        /// the depth to push a out along it.
        /// </summary>
        static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth)
        {
            normal = Vector3.zero;
            depth = 0f;
            Vector3 ca, cb;
            float ra, rb;
            bool sa = a.Sphere(out ca, out ra), sb = b.Sphere(out cb, out rb);
            if (sa && sb)
            {
                Vector3 d = ca - cb;
                float dist = d.magnitude;
                if (dist >= ra + rb) return false;
                normal = dist > 1E-5f ? d / dist : Vector3.forward;
                depth = ra + rb - dist;
                return true;
            }
            if (sa || sb)
            {
                Vector3 c = sa ? ca : cb;
                float r = sa ? ra : rb;
                Bounds box = sa ? b.bounds : a.bounds;
                Vector3 closest = Vector3.Max(box.min, Vector3.Min(box.max, c));
                Vector3 d = c - closest;
                float dist = d.magnitude;
                if (dist >= r) return false;
                if (dist > 1E-5f)
                {
                    normal = d / dist;
                    depth = r - dist;
                }
                else
                {
                    BoxPush(new Bounds(c, Vector3.one * (2f * r)), box, out normal, out depth);
                }
                if (!sa) normal = -normal;
                return true;
            }
            Bounds ba = a.bounds, bb = b.bounds;
            if (!(ba.min.x < bb.max.x && ba.max.x > bb.min.x && ba.min.y < bb.max.y && ba.max.y > bb.min.y && ba.min.z < bb.max.z && ba.max.z > bb.min.z))
                return false;
            BoxPush(ba, bb, out normal, out depth);
            return true;
        }

        static void BoxPush(Bounds a, Bounds b, out Vector3 normal, out float depth)
        {
            depth = float.MaxValue;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                if (up < depth) { depth = up; normal = Vector3.zero; normal[i] = 1f; }
                if (down < depth) { depth = down; normal = Vector3.zero; normal[i] = -1f; }
            }
        }

        static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        /// <summary>
        /// One physics step: bodies move, contacts are found and their messages sent.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Object o in Engine.FindObjects(typeof(Rigidbody))) ((Rigidbody)o).Integrate(dt);
            List<Collider> all = Colliders();
            Dictionary<long, bool> now = new Dictionary<long, bool>();
            // detectCollisions is never consulted, so a body with it turned off still makes
            // contacts and gets messages. In Unity it does not.
            List<Collider> moving = all.FindAll(c => c.attachedRigidbody != null);
            foreach (Collider a in moving)
            {
                foreach (Collider b in all)
                {
                    if (a == b || a.attachedRigidbody == b.attachedRigidbody) continue;
                    long key = PairKey(a, b);
                    if (now.ContainsKey(key)) continue;
                    if (_ignoredLayers.Contains(LayerKey(a.gameObject.layer, b.gameObject.layer))) continue;
                    Vector3 normal;
                    float depth;
                    if (!Overlap(a, b, out normal, out depth)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    now[key] = trigger;
                    _pairs[key] = new[] { a, b };
                    bool wasTouching = _touching.ContainsKey(key);
                    if (trigger) SendTrigger(a, b, wasTouching ? "OnTriggerStay" : "OnTriggerEnter");
                    else
                    {
                        // Collision messages go out for any solid pair where either side has a
                        // Rigidbody, kinematic bodies included. Unity sends no collision messages
                        // when neither collider has a non-kinematic Rigidbody.
                        SendCollision(a, b, normal, wasTouching ? "OnCollisionStay" : "OnCollisionEnter");
                        Separate(a, b, normal, depth);
                    }
                }
            }
            foreach (KeyValuePair<long, bool> old in _touching)
            {
                if (now.ContainsKey(old.Key)) continue;
                Collider[] pair = _pairs[old.Key];
                _pairs.Remove(old.Key);
                if (pair[0] == null || pair[1] == null) continue;
                if (old.Value) SendTrigger(pair[0], pair[1], "OnTriggerExit");
                else SendCollision(pair[0], pair[1], Vector3.zero, "OnCollisionExit");
            }
            _touching = now;
        }

        static void Separate(Collider a, Collider b, Vector3 normal, float depth)
        {
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            bool ma = ra != null && !ra.isKinematic, mb = rb != null && !rb.isKinematic;
            if (!ma && !mb) return;
            if (ma && mb)
            {
                // Two dynamic bodies: pushed apart and given one impulse, each by its mass.
                float inverseA = 1f / ra.mass, inverseB = 1f / rb.mass, shareA = inverseA / (inverseA + inverseB);
                ra.transform.position += normal * (depth * shareA);
                rb.transform.position -= normal * (depth * (1f - shareA));
                float closing = Vector3.Dot(ra.velocity - rb.velocity, normal);
                if (closing >= 0f) return;
                float impulse = -closing / (inverseA + inverseB);
                ra.velocity += normal * (impulse * inverseA);
                rb.velocity -= normal * (impulse * inverseB);
                return;
            }
            if (ma)
            {
                ra.transform.position += normal * depth;
                float into = Vector3.Dot(ra.velocity, normal);
                if (into < 0f) ra.velocity -= normal * into;
            }
            if (mb)
            {
                rb.transform.position -= normal * depth;
                float into = Vector3.Dot(rb.velocity, -normal);
                if (into < 0f) rb.velocity += normal * into;
            }
        }

        static void SendTrigger(Collider a, Collider b, string message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        static void SendCollision(Collider a, Collider b, Vector3 normal, string message)
        {
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            Vector3 va = ra == null ? Vector3.zero : ra.velocity, vb = rb == null ? Vector3.zero : rb.velocity;
            // Each Collision carries a single contact, the point on a's bounds nearest b's bounds
            // centre, shared by both sides. Unity reports the actual contact points found by its
            // physics engine.
            Vector3 point = a.ClosestPointOnBounds(b.bounds.center);
            Collision forA = new Collision { collider = b, relativeVelocity = vb - va };
            forA.contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = a, otherCollider = b } };
            Collision forB = new Collision { collider = a, relativeVelocity = va - vb };
            forB.contacts = new[] { new ContactPoint { point = point, normal = -normal, thisCollider = b, otherCollider = a } };
            Deliver(a, message, forA);
            Deliver(b, message, forB);
        }

        static void Deliver(Collider self, string message, object arg)
        {
            if (self == null) return;
            Engine.SendMessage(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.SendMessage(body.gameObject, message, arg);
        }

        internal static RaycastHit MakeHit(Collider c, Ray ray, float distance)
        {
            RaycastHit hit = new RaycastHit();
            hit.collider = c;
            hit.distance = distance;
            hit.point = ray.GetPoint(distance);
            // The hit normal is the reversed ray direction, not the surface normal at the hit
            // point that Unity returns.
            hit.normal = -ray.direction;
            return hit;
        }

        static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                float d;
                if (InMask(c, layerMask) && c.Hit(ray, out d) && d <= distance) hits.Add(MakeHit(c, ray, d));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray, distance, layerMask).Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask).Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        /// <summary>
        /// A ray against bounds grown by the radius.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                b.Expand(radius * 2f);
                float d;
                if (b.IntersectRay(ray, out d) && d <= distance) hits.Add(MakeHit(c, ray, d));
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = SphereCastAll(ray, radius, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool SphereCast(Ray ray, float radius, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(ray, radius, distance, layerMask).Length > 0;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(new Ray(origin, direction), radius, out hitInfo, distance, layerMask);
        }

        /// <summary>
        /// The capsule from point1 to point2 as the box around it, swept along direction.
        /// </summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Bounds capsule = new Bounds((point1 + point2) * 0.5f, Vector3.zero);
            capsule.Encapsulate(point1);
            capsule.Encapsulate(point2);
            capsule.Expand(radius * 2f);
            Ray ray = new Ray(capsule.center, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                b.SetMinMax(b.min - capsule.extents, b.max + capsule.extents);
                float d;
                if (b.IntersectRay(ray, out d) && d <= distance) hits.Add(MakeHit(c, ray, d));
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders())
            {
                if (InMask(c, layerMask) && (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
