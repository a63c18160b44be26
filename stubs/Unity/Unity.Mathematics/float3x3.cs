// Stand-in for Unity.Mathematics.float3x3 (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Mathematics
{
    // 3x3 matrix stored as three columns.
    [Serializable]
    public struct float3x3 : IEquatable<float3x3>
    {
        public float3 c0;
        public float3 c1;
        public float3 c2;

        public static readonly float3x3 identity = new float3x3(new float3(1f, 0f, 0f), new float3(0f, 1f, 0f), new float3(0f, 0f, 1f));

        public float3x3(float3 c0, float3 c1, float3 c2) { this.c0 = c0; this.c1 = c1; this.c2 = c2; }

        // Rotation matrix of a unit quaternion.
        public float3x3(quaternion q)
        {
            c0 = math.rotate(q, new float3(1f, 0f, 0f));
            c1 = math.rotate(q, new float3(0f, 1f, 0f));
            c2 = math.rotate(q, new float3(0f, 0f, 1f));
        }

        public bool Equals(float3x3 other) => c0.Equals(other.c0) && c1.Equals(other.c1) && c2.Equals(other.c2);
        public override bool Equals(object o) => o is float3x3 m && Equals(m);
        public override int GetHashCode() => HashCode.Combine(c0, c1, c2);
        public override string ToString() => $"float3x3({c0}, {c1}, {c2})";
    }
}
