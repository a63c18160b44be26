// Stand-in for Unity's UnityEngine.Physics queries and trigger messages over box colliders (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // Enabled colliders with a shape on live, active, non-dormant objects, with their world boxes.
        internal static List<(Collider collider, Obb box)> Colliders(int layerMask = AllLayers)
        {
            var list = new List<(Collider, Obb)>();
            foreach (var c in Engine.ActiveComponents<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.TryGetBox(out var box))
                    list.Add((c, box));
            return list;
        }

        static RaycastHit MakeHit(Collider c, V3 point, V3 normal, double distance)
            => new RaycastHit { m_Collider = c, m_Point = point.ToVector3(), m_Normal = normal.ToVector3(), m_Distance = (float)distance };

        // ---------------- rays ----------------

        internal static List<RaycastHit> RaycastAllSorted(List<(Collider collider, Obb box)> colliders, Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            V3 dir = ((V3)direction).Normalized;
            if (dir.Length == 0 || maxDistance < 0) return hits;
            foreach (var (c, box) in colliders)
                if (box.Raycast(origin, dir, maxDistance, out double t, out V3 n))
                    hits.Add(MakeHit(c, (V3)origin + dir * t, n, t));
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAllSorted(Colliders(layerMask), origin, direction, maxDistance);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // ---------------- sphere casts (the sphere is taken as the ray against each box grown by the radius) ----------------

        static List<RaycastHit> SphereCastHits(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool includeStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            V3 dir = ((V3)direction).Normalized;
            if (dir.Length == 0) return hits;
            foreach (var (c, box) in Colliders(layerMask))
            {
                Obb grown = box.Grown(radius);
                V3 o = origin;
                if (grown.Inside(o))
                {
                    // Unity reports shapes that overlap at the start only from the ...All casts: distance 0, point zero.
                    if (includeStartOverlaps) hits.Add(MakeHit(c, default, -dir, 0));
                    continue;
                }
                if (grown.Raycast(o, dir, maxDistance, out double t, out V3 n))
                    hits.Add(MakeHit(c, box.ClosestPoint(o + dir * t), n, t));
            }
            return hits;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = SphereCastHits(origin, radius, direction, maxDistance, layerMask, false);
            hitInfo = hits.Count > 0 ? hits.OrderBy(h => h.distance).First() : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => SphereCastHits(ray.origin, radius, ray.direction, maxDistance, layerMask, true).ToArray();

        // ---------------- box cast (exact swept box against box) ----------------

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            V3 dir = ((V3)direction).Normalized;
            if (dir.Length == 0) return false;
            // An endless cast is swept over a long finite distance.
            double reach = float.IsPositiveInfinity(maxDistance) ? 1e6 : maxDistance;
            var shape = new Obb(center, orientation, halfExtents);
            bool found = false;
            double best = double.PositiveInfinity;
            foreach (var (c, box) in Colliders(layerMask))
            {
                if (!Obb.Sweep(shape, dir * reach, box, out double t, out V3 n, out _)) continue;
                double dist = t * reach;
                if (dist >= best) continue;
                best = dist;
                found = true;
                V3 moved = shape.c + dir * dist;
                hitInfo = MakeHit(c, box.ClosestPoint(moved), n, dist);
            }
            return found;
        }

        // ---------------- overlap ----------------

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            var shape = new Obb(center, orientation, halfExtents);
            return Colliders(layerMask).Where(p => Obb.Overlap(shape, p.box)).Select(p => p.collider).ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);

        // ---------------- trigger messages (the player loop calls EngineStep after FixedUpdate) ----------------

        static Dictionary<(int, int), (Collider a, Collider b)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        internal static void EngineStep()
        {
            var all = Colliders();
            var now = new Dictionary<(int, int), (Collider a, Collider b)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var (a, boxA) = all[i];
                    var (b, boxB) = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // A trigger pair needs a body on one side; colliders of one body never meet each other.
                    if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                    if (ra != null && ra == rb) continue;
                    if (!Obb.Overlap(boxA, boxB)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = (a, b);
                }
            var before = touching;
            touching = now;
            foreach (var pair in now)
                if (!before.ContainsKey(pair.Key)) Notify(pair.Value.a, pair.Value.b, "OnTriggerEnter");
            // As in Unity, a collider that was disabled, deactivated or destroyed while inside gets no exit message.
            var live = new HashSet<Collider>(all.Select(p => p.collider));
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && live.Contains(pair.Value.a) && live.Contains(pair.Value.b))
                    Notify(pair.Value.a, pair.Value.b, "OnTriggerExit");
        }

        static void Notify(Collider a, Collider b, string message)
        {
            SendTo(a, b, message);
            SendTo(b, a, message);
        }

        static void SendTo(Collider target, Collider other, string message)
        {
            if (target == null) return;
            foreach (var mb in target.gameObject.GetComponents<MonoBehaviour>())
                if (mb != null) Engine.Send(mb, message, other);
        }
    }
}
