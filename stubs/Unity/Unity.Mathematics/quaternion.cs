// Stand-in for Unity.Mathematics.quaternion (engine stand-in written for this project, not Unity's code).
#pragma warning disable CS8981 // lower-case type names, as Unity.Mathematics spells them
using System;

namespace Unity.Mathematics
{
    // Quaternion stored as float4 (x, y, z, w); angles in radians; left-handed, +Z forward, +Y up.
    public struct quaternion
    {
        public float4 value;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }
        public quaternion(float4 value) { this.value = value; }

        // Rotation whose matrix has the columns c0 (right), c1 (up), c2 (forward).
        public quaternion(float3x3 m)
        {
            UnityEngine.Quaternion q = UnityEngine.Quaternion.FromBasis(m.c0, m.c1, m.c2);
            value = new float4(q.x, q.y, q.z, q.w);
        }

        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);

        public static quaternion RotateX(float angle) => new quaternion(MathF.Sin(angle * 0.5f), 0f, 0f, MathF.Cos(angle * 0.5f));
        public static quaternion RotateY(float angle) => new quaternion(0f, MathF.Sin(angle * 0.5f), 0f, MathF.Cos(angle * 0.5f));

        // Any lengths; identity when forward or up is zero or non-finite, or they are parallel.
        public static quaternion LookRotationSafe(float3 forward, float3 up)
        {
            float fl = math.lengthsq(forward), ul = math.lengthsq(up);
            if (!(fl > 1e-35f) || !(ul > 1e-35f) || !float.IsFinite(fl) || !float.IsFinite(ul)) return identity;
            float3 f = forward / MathF.Sqrt(fl);
            float3 r = math.cross(up / MathF.Sqrt(ul), f);
            float rl = math.lengthsq(r);
            if (!(rl > 1e-35f) || !float.IsFinite(rl)) return identity;
            r /= MathF.Sqrt(rl);
            return new quaternion(new float3x3(r, math.cross(f, r), f));
        }
    }
}
