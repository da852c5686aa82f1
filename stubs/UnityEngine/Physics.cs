// Stands in for the Unity engine's physics: colliders as world axis-aligned boxes, ray/sphere casts, trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        /// <summary>
        /// A plain Collider gives a zero-size box at its transform's position here, so casts and
        /// triggers treat it as a point. Unity's bounds enclose the collider's real shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal bool Active { get { return enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored here: the center offset is scaled but not rotated, and the
                // box stays aligned to the world axes. Unity rotates both the offset and the box
                // and uses the oriented box for casts.
                Vector3 s = transform.lossyScale;
                Vector3 extent = Vector3.Scale(size, s) * 0.5f;
                return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.zero)
                {
                    extents = new Vector3(Mathf.Abs(extent.x), Mathf.Abs(extent.y), Mathf.Abs(extent.z))
                };
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
            { 10, "Buildings" }, { 12, "Ground" }, { 14, "Clouds" }, { 17, "GUIShip" }, { 18, "NoCollision" }
        };

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
        /// <summary>
        /// Names come from the fixed table above, not from the project's layer settings. A name not
        /// in the table gives -1, as Unity does for an unknown name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            foreach (var pair in s_Names)
                if (pair.Value == layerName) return pair.Key;
            return -1;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        // The sphere is swept as a ray against each box grown by the radius.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool hit = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                if (!Intersect(b, origin, dir, out float t, out Vector3 normal) || t > best) continue;
                best = t;
                hit = true;
                hitInfo = new RaycastHit { point = origin + dir * t - normal * radius, distance = t, collider = c };
            }
            return hit;
        }

        static bool Intersect(Bounds b, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z }, oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z };
            float near = 0f, far = float.PositiveInfinity;
            int axis = -1;
            normal = Vector3.zero;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < lo[i] || oo[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) { near = t1; axis = i; }
                far = Mathf.Min(far, t2);
                if (near > far) return false;
            }
            if (axis < 0) return false;
            t = near;
            {
                float[] n = new float[3];
                n[axis] = -Mathf.Sign(dd[axis]);
                normal = new Vector3(n[0], n[1], n[2]);
            }
            return true;
        }

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in StandInEngine.s_Objects)
                if (!go.m_Destroyed)
                    foreach (Component c in go.m_Components)
                        if (c is Collider col && col.Active) list.Add(col);
            return list;
        }

        // Sends OnTriggerEnter/OnTriggerExit to both objects as a collider starts/stops overlapping a trigger.
        internal static void CheckTriggers()
        {
            // Unlike Unity, neither object needs a Rigidbody for these messages, and OnTriggerStay
            // is never sent.
            List<Collider> all = Colliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in all)
            {
                if (!trigger.isTrigger) continue;
                Bounds tb = trigger.bounds;
                foreach (Collider other in all)
                {
                    if (other == trigger || other.gameObject == trigger.gameObject || !tb.Intersects(other.bounds)) continue;
                    if (other.isTrigger && other.GetInstanceID() < trigger.GetInstanceID()) continue;
                    now.Add(new KeyValuePair<Collider, Collider>(trigger, other));
                }
            }
            foreach (var pair in now)
                if (!s_Touching.Contains(pair)) Send(pair, "OnTriggerEnter");
            foreach (var pair in s_Touching)
                if (!now.Contains(pair) && pair.Key.Active && pair.Value.Active) Send(pair, "OnTriggerExit");
            s_Touching = now;
        }
        static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            pair.Key.gameObject.Deliver(message, pair.Value);
            pair.Value.gameObject.Deliver(message, pair.Key);
        }

    }
}
