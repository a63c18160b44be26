// Stand-in for Unity's CharacterController and CollisionFlags: an upright box that Move sweeps and slides against solid colliders (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine;

[Flags]
public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

public class CharacterController : Collider
{
    public float height = 2f, radius = 0.5f;
    public Vector3 center;
    [NonSerialized] CollisionFlags flags;

    public bool isGrounded => (flags & CollisionFlags.Below) != 0;

    // The capsule as a world-aligned box; it stays upright whatever the rotation.
    internal override Obb? Box
    {
        get
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            return new Obb(transform.TransformPoint(center), Quaternion.identity, new Vector3(r, Math.Max(height * Math.Abs(s.y) * 0.5f, r), r));
        }
    }

    public CollisionFlags Move(Vector3 motion)
    {
        flags = CollisionFlags.None;
        if (!enabled || !gameObject.activeInHierarchy) return flags;
        var solids = Physics.Colliders().FindAll(p => p.collider != this && !p.collider.isTrigger);
        Obb self = Box.Value;
        V3 start = self.c, offset = default;

        // Boxes it already sinks into from above (no deeper than its lower half) lift it out on top.
        foreach (var (_, box) in solids)
        {
            self.c = start + offset;
            if (!Obb.Overlap(self, box)) continue;
            double lift = Obb.SeparationAlong(self, new V3(0, 1, 0), box);
            if (lift <= self.e.y)
            {
                offset += new V3(0, lift + Obb.Touch * 0.5, 0);
                flags |= CollisionFlags.Below;
            }
        }

        // Sweep and slide: move to the first contact, drop the part of the motion that goes into it, repeat.
        V3 remaining = motion;
        for (int k = 0; k < 4 && remaining.Length > 1e-9; k++)
        {
            self.c = start + offset;
            double first = 1;
            V3 normal = default;
            bool hit = false;
            foreach (var (_, box) in solids)
            {
                double t = Obb.Sweep(self, remaining, box, out V3 n);
                if (t >= 0 && t < first) { first = t; normal = n; hit = true; }
            }
            offset += remaining * first;
            if (!hit) break;
            // Step back from the contact so the next query sees touching, not overlap.
            offset += normal * (Obb.Touch * 0.5);
            flags |= normal.y > 0.5 ? CollisionFlags.Below : normal.y < -0.5 ? CollisionFlags.Above : CollisionFlags.Sides;
            remaining *= 1 - first;
            double into = V3.Dot(remaining, normal);
            if (into < 0) remaining -= normal * into;
        }
        transform.position += offset.ToVector3();
        return flags;
    }
}
