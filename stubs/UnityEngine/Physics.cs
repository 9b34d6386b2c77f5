// Unity engine stand-in (not Unity): physics.
// Colliders, rigidbodies, joints and constant forces keep their values; nothing is simulated.
// Ray casts are real tests against the enabled colliders of active objects. Contacts come from
// the host through Physics.SendContact.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each collider shape turns its transform's position, rotation and lossy scale into a world
    /// frame, and answers Intersect with the entry distance and surface normal. Physics.Cast runs
    /// that test on every enabled collider of an active object whose layer is in the mask, then
    /// sorts the hits by distance. Contacts handed in by the host become trigger or collision
    /// messages to both objects. The relative velocity in a collision comes from the rigidbodies
    /// found up each collider's parents.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public class PhysicMaterial : Object
    {
        public float bounciness;
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;

        public PhysicMaterial() { }
    }

    // Base of the collider shapes. A plain Collider has no shape: rays never hit it.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        public Collider() { }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody[] rbs = t.GetComponents<Rigidbody>();   // never makes a blank one
                    if (rbs.Length > 0) return rbs[0];
                }
                return null;
            }
        }

        // World-space axis-aligned bounds of the shape.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Nearest entry of the ray (unit direction) into the shape; a ray starting inside misses.
        internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            return false;
        }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }

        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            Vector3 m = o - c;
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f) return false;                 // starts inside
            float b = Vector3.Dot(m, d);
            if (b > 0f) return false;                   // pointing away
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            if (t < 0f) t = 0f;
            normal = ((o + d * t) - c).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public BoxCollider() { }

        // World centre, unit axes and half lengths of the oriented box.
        void Frame(out Vector3 c, out Vector3[] axes, out float[] half)
        {
            Transform tr = transform;
            Quaternion q = tr.rotation;
            Vector3 s = tr.lossyScale;
            c = tr.TransformPoint(center);
            axes = new Vector3[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
            half = new float[] { Mathf.Abs(s.x * size.x) * 0.5f, Mathf.Abs(s.y * size.y) * 0.5f, Mathf.Abs(s.z * size.z) * 0.5f };
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c; Vector3[] a; float[] h;
                Frame(out c, out a, out h);
                Vector3 e = Vector3.zero;
                for (int i = 0; i < 3; i++)
                    e += new Vector3(Mathf.Abs(a[i].x), Mathf.Abs(a[i].y), Mathf.Abs(a[i].z)) * h[i];
                return new Bounds(c, e * 2f);
            }
        }

        internal override bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            Vector3 c; Vector3[] a; float[] h;
            Frame(out c, out a, out h);
            Vector3 p = c - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 nmin = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(a[i], p), f = Vector3.Dot(a[i], d);
                if (Mathf.Abs(f) > 1e-9f)
                {
                    float t1 = (e - h[i]) / f, t2 = (e + h[i]) / f;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                    if (t1 > tmin) { tmin = t1; nmin = f > 0f ? -a[i] : a[i]; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax || tmax < 0f) return false;
                }
                else if (-e - h[i] > 0f || -e + h[i] < 0f) return false;
            }
            if (tmin < 0f) return false;                // starts inside
            t = tmin; normal = nmin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public SphereCollider() { }

        float WorldRadius { get { return Mathf.Abs(radius) * MaxAbs(transform.lossyScale); } }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r)); }
        }

        internal override bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            return RaySphere(o, d, transform.TransformPoint(center), WorldRadius, out t, out normal);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;   // 0 = x, 1 = y, 2 = z (local axis)

        public CapsuleCollider() { }

        // World centre, unit axis, half length of the inner segment, world radius.
        void Frame(out Vector3 c, out Vector3 axis, out float halfSeg, out float r)
        {
            Transform tr = transform;
            Vector3 s = tr.lossyScale;
            int k = Mathf.Clamp(direction, 0, 2);
            Vector3 local = k == 0 ? Vector3.right : (k == 1 ? Vector3.up : Vector3.forward);
            float along = Mathf.Abs(s[k]);
            float across = Mathf.Max(Mathf.Abs(s[(k + 1) % 3]), Mathf.Abs(s[(k + 2) % 3]));
            c = tr.TransformPoint(center);
            axis = tr.rotation * local;
            r = Mathf.Abs(radius) * across;
            halfSeg = Mathf.Max(0f, Mathf.Abs(height) * along * 0.5f - r);
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c, a; float hs, r;
                Frame(out c, out a, out hs, out r);
                Vector3 e = new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z)) * hs + Vector3.one * r;
                return new Bounds(c, e * 2f);
            }
        }

        internal override bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            Vector3 c, a; float hs, r;
            Frame(out c, out a, out hs, out r);
            Vector3 w = o - c;
            float wa = Vector3.Dot(w, a);
            Vector3 nearest = c + a * Mathf.Clamp(wa, -hs, hs);
            if ((o - nearest).sqrMagnitude <= r * r) return false;   // starts inside

            bool hit = false;
            float best = float.PositiveInfinity;
            // Side of the cylinder.
            Vector3 dp = d - a * Vector3.Dot(d, a), wp = w - a * wa;
            float A = Vector3.Dot(dp, dp), B = Vector3.Dot(wp, dp), C = Vector3.Dot(wp, wp) - r * r;
            if (A > 1e-12f)
            {
                float disc = B * B - A * C;
                if (disc >= 0f)
                {
                    float tc = (-B - Mathf.Sqrt(disc)) / A;
                    float s = wa + tc * Vector3.Dot(d, a);
                    if (tc >= 0f && s >= -hs && s <= hs)
                    {
                        best = tc; hit = true;
                        normal = (wp + dp * tc).normalized;
                    }
                }
            }
            // End caps.
            for (int i = -1; i <= 1; i += 2)
            {
                float ts; Vector3 ns;
                if (RaySphere(o, d, c + a * (hs * i), r, out ts, out ns) && ts < best)
                {
                    best = ts; normal = ns; hit = true;
                }
            }
            t = best;
            return hit;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public Vector3 centerOfMass;
        public Vector3 inertiaTensor = Vector3.one;
        public Quaternion inertiaTensorRotation = Quaternion.identity;
        public RigidbodyInterpolation interpolation = RigidbodyInterpolation.None;
        bool m_Sleeping;

        public Rigidbody() { }

        static float StepTime { get { return Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : Time.deltaTime; } }

        static Vector3 Change(Vector3 f, ForceMode mode, float m)
        {
            float inv = m > 0f ? 1f / m : 0f;
            switch (mode)
            {
                case ForceMode.Force: return f * (inv * StepTime);
                case ForceMode.Acceleration: return f * StepTime;
                case ForceMode.Impulse: return f * inv;
                default: return f;   // VelocityChange
            }
        }

        /// <summary>
        /// Unity applies the force during the next physics step, but this stub adds the change to
        /// velocity at once. Force and Acceleration are scaled by one step time, which is
        /// fixedDeltaTime, or deltaTime when fixedDeltaTime is not positive. A mass of zero or less
        /// makes Force and Impulse change nothing.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += Change(force, mode, mass);
            m_Sleeping = false;
        }

        public void Sleep() { m_Sleeping = true; }
        public bool IsSleeping() { return m_Sleeping; }
    }

    public struct JointMotor
    {
        public float targetVelocity;
        public float force;
        public bool freeSpin;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
        public Vector3 anchor = Vector3.zero;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;

        public Joint() { }
    }

    public class HingeJoint : Joint
    {
        public JointMotor motor;
        public bool useMotor;

        public HingeJoint() { }
    }

    public class FixedJoint : Joint
    {
        public FixedJoint() { }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
        public Vector3 relativeForce;
        public Vector3 torque;
        public Vector3 relativeTorque;

        public ConstantForce() { }
    }

    // What one object is told about the other one in OnCollisionEnter.
    public class Collision
    {
        internal GameObject m_GameObject;
        internal Collider m_Collider;
        internal Vector3 m_RelativeVelocity;

        public Collision() { }

        public GameObject gameObject { get { return m_GameObject; } }
        public Collider collider { get { return m_Collider; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    public struct RaycastHit
    {
        Vector3 m_Point, m_Normal;
        float m_Distance;
        Collider m_Collider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
        {
            m_Point = point; m_Normal = normal; m_Distance = distance; m_Collider = collider;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
    }

    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

        // Unity's built-in layers, then the layers that the game names, in a fixed order;
        // names not in the table get the next free number (stable for the whole run).
        static readonly List<string> s_Names = Build();

        static List<string> Build()
        {
            string[] names = new string[32];
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
            string[] game = { "DimmScreen", "Focus", "GUI", "GUI_CutScene", "KinematicBarrier", "PHX_Active",
                              "PHX_ActiveNoSling", "PHX_BallGround", "PHX_OnlySling", "PHX_Static", "Trigger", "Tutorial" };
            for (int i = 0; i < game.Length; i++) names[8 + i] = game[i];
            return new List<string>(names);
        }

        /// <summary>
        /// Unity returns -1 for a name that no layer has. This stub instead gives such a name the
        /// lowest free layer from 8 up and keeps it for later calls. It returns -1 only for a null
        /// or empty name, or when every slot is taken.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = s_Names.IndexOf(layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++)
                    if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
                return -1;  // all 32 layers taken
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public const int kIgnoreRaycastLayer = IgnoreRaycastLayer;
        public const int kDefaultRaycastLayers = DefaultRaycastLayers;
        public const int kAllLayers = AllLayers;

        static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);
        static Vector3 s_Gravity = s_DefaultGravity;

        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        // For the host's reset of the world.
        internal static void ResetState() { s_Gravity = s_DefaultGravity; }

        // --- Ray casts -------------------------------------------------------------------------

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = Cast(origin, direction, distance, layerMask, true);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

        /// <summary>
        /// Hits come back sorted nearest first here, while Unity gives RaycastAll results in no set
        /// order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray) { return Cast(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers, false); }

        // All hits along the ray, nearest first (only the nearest when nearestOnly).
        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, bool nearestOnly)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f || distance < 0f) return hits.ToArray();
            Vector3 d = direction.normalized;
            Object[] all = Object.FindObjectsOfType(typeof(Collider));
            foreach (Object obj in all)
            {
                Collider c = obj as Collider;
                if (c == null || !c.enabled) continue;
                GameObject go = c.gameObject;
                if (go == null || !go.activeInHierarchy) continue;
                int layer = go.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
                float t; Vector3 n;
                if (!c.Intersect(origin, d, out t, out n) || t > distance) continue;
                hits.Add(new RaycastHit(origin + d * t, n, t, c));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            if (nearestOnly && hits.Count > 1) hits.RemoveRange(1, hits.Count - 1);
            return hits.ToArray();
        }

        // --- Contacts reported by the host -----------------------------------------------------

        // A contact between a and b: OnTriggerEnter(Collider) to both when either has a trigger
        // collider, else OnCollisionEnter(Collision) to both, each told about the other.
        internal static void SendContact(GameObject a, GameObject b)
        {
            if (a == null || b == null) return;
            Collider ca = ContactCollider(a), cb = ContactCollider(b);
            // Messages are sent here whether or not either object has a rigidbody, while Unity
            // raises trigger and collision events only when a rigidbody takes part.
            bool trigger = (ca != null && ca.isTrigger) || (cb != null && cb.isTrigger);
            if (trigger)
            {
                a.SendMessage("OnTriggerEnter", cb, SendMessageOptions.DontRequireReceiver);
                if (b != null) b.SendMessage("OnTriggerEnter", ca, SendMessageOptions.DontRequireReceiver);
                return;
            }
            Collision forA = Describe(a, ca, b, cb);
            Collision forB = Describe(b, cb, a, ca);
            a.SendMessage("OnCollisionEnter", forA, SendMessageOptions.DontRequireReceiver);
            if (b != null) b.SendMessage("OnCollisionEnter", forB, SendMessageOptions.DontRequireReceiver);
        }

        // The object's trigger collider if it has one, else its first collider.
        static Collider ContactCollider(GameObject go)
        {
            Collider[] cs = go.GetComponents<Collider>();
            foreach (Collider c in cs) if (c.enabled && c.isTrigger) return c;
            return cs.Length > 0 ? cs[0] : go.collider;   // a blank object has a blank one
        }

        static Rigidbody BodyOf(GameObject go, Collider c)
        {
            if (c != null) return c.attachedRigidbody;
            Rigidbody[] rbs = go.GetComponents<Rigidbody>();
            return rbs.Length > 0 ? rbs[0] : null;
        }

        // What `self` is told about `other`: relativeVelocity = other's velocity - self's velocity.
        static Collision Describe(GameObject self, Collider selfCol, GameObject other, Collider otherCol)
        {
            Rigidbody selfRb = BodyOf(self, selfCol), otherRb = BodyOf(other, otherCol);
            Vector3 vs = selfRb != null ? selfRb.velocity : Vector3.zero;
            Vector3 vo = otherRb != null ? otherRb.velocity : Vector3.zero;
            Collision col = new Collision();
            col.m_GameObject = other;
            col.m_Collider = otherCol;
            col.m_RelativeVelocity = vo - vs;
            return col;
        }
    }
}
