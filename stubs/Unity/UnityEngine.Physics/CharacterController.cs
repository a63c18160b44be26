// Stand-in for Unity's UnityEngine.CharacterController: an upright box that Move sweeps and slides against solid colliders (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; } = Vector3.zero;

        [NonSerialized] CollisionFlags flags;

        public bool isGrounded => (flags & CollisionFlags.Below) != 0;
        public CollisionFlags collisionFlags => flags;

        // The capsule as a world-aligned box; the capsule stays upright whatever the rotation.
        internal override bool TryGetBox(out Obb box)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float halfHeight = Math.Max(height * Math.Abs(s.y) * 0.5f, r);
            box = new Obb(transform.TransformPoint(center), Quaternion.identity, new Vector3(r, halfHeight, r));
            return true;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            flags = CollisionFlags.None;
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return flags;
            }
            var solids = Physics.Colliders();
            solids.RemoveAll(p => p.collider == this || p.collider.isTrigger);
            TryGetBox(out Obb self);
            V3 start = self.c, offset = default;

            // Boxes it already sinks into from above (no deeper than its lower half) lift it out on top.
            foreach (var (_, box) in solids)
            {
                Obb at = self; at.c = start + offset;
                if (!Obb.Overlap(at, box)) continue;
                double lift = Obb.SeparationAlong(at, new V3(0, 1, 0), box);
                if (lift <= self.e1)
                {
                    offset = offset + new V3(0, lift + Obb.Touch * 0.5, 0);
                    flags |= CollisionFlags.Below;
                }
            }

            // Sweep and slide: move to the first contact, drop the part of the motion that goes into it, repeat.
            V3 remaining = motion;
            for (int iteration = 0; iteration < 4 && remaining.Length > 1e-9; iteration++)
            {
                Obb at = self; at.c = start + offset;
                double first = 1;
                V3 normal = default;
                bool hit = false;
                foreach (var (_, box) in solids)
                    if (Obb.Sweep(at, remaining, box, out double t, out V3 n, out _) && t < first)
                    {
                        first = t; normal = n; hit = true;
                    }
                offset = offset + remaining * first;
                if (!hit) break;
                // Step back from the contact so the next query sees touching, not overlap.
                offset = offset + normal * (Obb.Touch * 0.5);
                if (normal.y > 0.5) flags |= CollisionFlags.Below;
                else if (normal.y < -0.5) flags |= CollisionFlags.Above;
                else flags |= CollisionFlags.Sides;
                remaining = remaining * (1 - first);
                double into = V3.Dot(remaining, normal);
                if (into < 0) remaining = remaining - normal * into;
            }
            transform.position += offset.ToVector3();
            return flags;
        }
    }
}
