// Stand-in for Unity's engine: a plain physics (box colliders, rigidbodies, triggers, ray and line casts, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static HashSet<Pair> touching = new HashSet<Pair>();

        struct Pair : IEquatable<Pair>
        {
            public Collider a, b;
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override int GetHashCode() { return a.GetInstanceID() * 31 + b.GetInstanceID(); }
        }

        internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

        static List<Collider> Colliders()
        {
            var l = new List<Collider>();
            foreach (Component c in Engine.components) if (c is Collider && c.live && !c.destroyed) l.Add((Collider)c);
            return l;
        }

        // one fixed step: move bodies, push them out of solid boxes, then trigger messages
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            var all = new List<KeyValuePair<Collider, Rigidbody>>();
            foreach (Collider c in Colliders())
            {
                Rigidbody rb = c.attachedRigidbody;
                if (rb == null || rb.detectCollisions) all.Add(new KeyValuePair<Collider, Rigidbody>(c, rb));
            }
            foreach (Component comp in Engine.components.ToArray())
            {
                var rb = comp as Rigidbody;
                if (rb == null || rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity = rb.Constrain(rb.velocity);
                var mine = all.FindAll(p => p.Value == rb && !p.Key.isTrigger);
                var solid = all.FindAll(p => p.Value != rb && !p.Key.isTrigger);
                for (int axis = 0; axis < 3; axis++)
                {
                    float d = rb.velocity[axis] * dt;
                    if (d == 0) continue;
                    Vector3 pos = rb.transform.position;
                    pos[axis] += d;
                    rb.transform.position = pos;
                    foreach (var m in mine)
                        foreach (var o in solid)
                        {
                            Bounds a = m.Key.bounds, b = o.Key.bounds;
                            if (!Overlap(a, b)) continue;
                            pos = rb.transform.position;
                            pos[axis] += d > 0 ? b.min[axis] - a.max[axis] : b.max[axis] - a.min[axis];
                            rb.transform.position = pos;
                            Vector3 v = rb.velocity;
                            v[axis] = 0;
                            rb.velocity = v;
                        }
                }
            }
            // Only OnTriggerEnter, Stay and Exit are sent; Unity also sends OnCollisionEnter, Stay
            // and Exit for solid contacts, which this stub never does.
            Triggers(all);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
            const float e = 1e-4f;
            return a0.x < b1.x - e && a1.x > b0.x + e && a0.y < b1.y - e && a1.y > b0.y + e && a0.z < b1.z - e && a1.z > b0.z + e;
        }

        // pairs of a body's collider and another collider, one of them a trigger, that overlap
        static void Triggers(List<KeyValuePair<Collider, Rigidbody>> all)
        {
            var now = new HashSet<Pair>();
            var bounds = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) bounds[i] = all[i].Key.bounds;
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i].Value == null) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider a = all[i].Key, b = all[j].Key;
                    if ((!a.isTrigger && !b.isTrigger) || all[j].Value == all[i].Value) continue;
                    if (all[j].Value != null && j < i) continue;
                    if (!Overlap(bounds[i], bounds[j])) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
                    now.Add(new Pair { a = a, b = b });
                }
            }
            foreach (Pair p in now) if (p.a && p.b) Notify(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (Pair p in touching) if (!now.Contains(p) && p.a && p.b && p.a.live && p.b.live) Notify(p, "OnTriggerExit");
            touching = now;
        }

        static void Notify(Pair p, string message)
        {
            Deliver(p.a, p.b, message);
            Deliver(p.b, p.a, message);
        }

        static void Deliver(Collider to, Collider other, string message)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            Engine.Send(to.gameObject, message, other);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) Engine.Send(rb.gameObject, message, other);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), maxDistance, layerMask, out hitInfo);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, maxDistance, layerMask, out hitInfo);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(start, end - start), (end - start).magnitude, layerMask, out hitInfo);
        }

        static bool Cast(Ray ray, float maxDistance, int mask, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((mask & (1 << c.gameObject.layer)) == 0) continue;
                float d; Vector3 n;
                if (!Slab(ray, c.bounds, out d, out n) || d > best) continue;
                best = d;
                found = true;
                hit = new RaycastHit { normal = n, distance = d, collider = c };
            }
            return found;
        }

        // ray against an axis-aligned box; a ray starting inside does not hit it
        static bool Slab(Ray ray, Bounds b, out float dist, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            dist = 0; normal = Vector3.zero;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float s = -1;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false;
            dist = tmin;
            normal[axis] = sign;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask m) { return m.value; }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126
    }

    public enum RigidbodyInterpolation { Interpolate = 1 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// Does nothing, as bodies here never sleep; in Unity it wakes a sleeping body.
        /// </summary>
        public void WakeUp() { }
        /// <summary>
        /// Ignores mass, as if it were 1, unlike Unity's default ForceMode.Force, which divides by
        /// the body's mass; e.g. f = (0,10,0) with fixedDeltaTime 0.02 adds 0.2 to velocity.y.
        /// </summary>
        public void AddForce(Vector3 f) { if (!isKinematic) velocity += f * Time.fixedDeltaTime; }

        /// <summary>
        /// Only position freezes act here; rotation flags change nothing because bodies never turn,
        /// whereas Unity stops angular motion with them.
        /// </summary>
        internal Vector3 Constrain(Vector3 v)
        {
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            return v;
        }
    }

    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get { return on; } set { if (on != value) { on = value; Engine.Refresh(this); } } }
        internal override bool isOn { get { return on; } }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        // world box of the collider with the object's scale (rotation ignored)
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }
}
