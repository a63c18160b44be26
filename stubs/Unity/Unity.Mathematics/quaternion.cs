// Stand-in for Unity.Mathematics.quaternion (engine stand-in written for this project, not Unity's code).
#pragma warning disable CS8981 // lower-case type names, as Unity.Mathematics spells them
using System;
using System.Globalization;

namespace Unity.Mathematics
{
    // Quaternion stored as float4 (x, y, z, w); angles in radians; left-handed, +Z forward, +Y up.
    [Serializable]
    public struct quaternion : IEquatable<quaternion>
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

        public static implicit operator quaternion(float4 v) => new quaternion(v);
        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);

        public static quaternion AxisAngle(float3 axis, float angle)
        {
            float s = MathF.Sin(angle * 0.5f), c = MathF.Cos(angle * 0.5f);
            return new quaternion(axis.x * s, axis.y * s, axis.z * s, c);
        }

        public static quaternion RotateX(float angle) => new quaternion(MathF.Sin(angle * 0.5f), 0f, 0f, MathF.Cos(angle * 0.5f));
        public static quaternion RotateY(float angle) => new quaternion(0f, MathF.Sin(angle * 0.5f), 0f, MathF.Cos(angle * 0.5f));
        public static quaternion RotateZ(float angle) => new quaternion(0f, 0f, MathF.Sin(angle * 0.5f), MathF.Cos(angle * 0.5f));

        // Rotate about X, then Y, then Z (world axes): q = qZ * qY * qX.
        public static quaternion EulerXYZ(float3 xyz) => math.mul(RotateZ(xyz.z), math.mul(RotateY(xyz.y), RotateX(xyz.x)));
        public static quaternion EulerXYZ(float x, float y, float z) => EulerXYZ(new float3(x, y, z));

        // Rotate about Z, then X, then Y: q = qY * qX * qZ (UnityEngine.Quaternion.Euler's order, in radians).
        public static quaternion EulerZXY(float3 xyz) => math.mul(RotateY(xyz.y), math.mul(RotateX(xyz.x), RotateZ(xyz.z)));
        public static quaternion EulerZXY(float x, float y, float z) => EulerZXY(new float3(x, y, z));
        public static quaternion Euler(float3 xyz) => EulerZXY(xyz);
        public static quaternion Euler(float x, float y, float z) => EulerZXY(new float3(x, y, z));

        // Expects unit-length forward and up that are not parallel.
        public static quaternion LookRotation(float3 forward, float3 up)
        {
            float3 right = math.normalize(math.cross(up, forward));
            return new quaternion(new float3x3(right, math.cross(forward, right), forward));
        }

        // Any lengths; identity when forward or up is zero or non-finite, or they are parallel.
        public static quaternion LookRotationSafe(float3 forward, float3 up)
        {
            float fl = math.lengthsq(forward), ul = math.lengthsq(up);
            if (!(fl > 1e-35f) || !(ul > 1e-35f) || !float.IsFinite(fl) || !float.IsFinite(ul)) return identity;
            float3 f = forward / MathF.Sqrt(fl);
            float3 u = up / MathF.Sqrt(ul);
            float3 r = math.cross(u, f);
            float rl = math.lengthsq(r);
            if (!(rl > 1e-35f) || !float.IsFinite(rl)) return identity;
            r /= MathF.Sqrt(rl);
            return new quaternion(new float3x3(r, math.cross(f, r), f));
        }

        public bool Equals(quaternion other) => value.Equals(other.value);
        public override bool Equals(object o) => o is quaternion q && Equals(q);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "quaternion({0}f, {1}f, {2}f, {3}f)", value.x, value.y, value.z, value.w);
    }
}
