// Stand-in for Unity's Collider, BoxCollider and MeshCollider, each a world-space box for the queries (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest ancestor that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // The collider's shape as a world-space box; false when it has none (a MeshCollider without mesh).
        internal virtual bool TryGetBox(out Obb box) { box = default; return false; }

        internal static Obb LocalBox(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            Vector3 half = Vector3.Scale(localSize, t.lossyScale) * 0.5f;
            return new Obb(t.TransformPoint(localCenter), t.rotation, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetBox(out Obb box) { box = LocalBox(transform, center, size); return true; }
    }

    // Treated as the box of its mesh's bounds.
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public Mesh sharedMesh { get; set; }

        internal override bool TryGetBox(out Obb box)
        {
            box = default;
            if (sharedMesh == null) return false;
            Bounds b = sharedMesh.bounds;
            box = LocalBox(transform, b.center, b.size);
            return true;
        }
    }
}
