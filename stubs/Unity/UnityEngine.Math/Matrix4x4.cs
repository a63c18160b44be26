// Stand-in for Unity's UnityEngine.Matrix4x4 (engine stand-in written for this project, not Unity's code).
using N = System.Numerics;

namespace UnityEngine
{
    // Backed by System.Numerics.Matrix4x4, which holds the transpose (it acts on row vectors):
    // Unity's mRC is m.M(C+1)(R+1).
    public struct Matrix4x4
    {
        private N.Matrix4x4 m;

        public static Matrix4x4 zero => default;
        public static Matrix4x4 identity => new Matrix4x4 { m = N.Matrix4x4.Identity };

        // Translation * Rotation * Scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            N.Matrix4x4 r = N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w));
            r.M11 *= s.x; r.M12 *= s.x; r.M13 *= s.x;
            r.M21 *= s.y; r.M22 *= s.y; r.M23 *= s.y;
            r.M31 *= s.z; r.M32 *= s.z; r.M33 *= s.z;
            r.M41 = pos.x; r.M42 = pos.y; r.M43 = pos.z;
            return new Matrix4x4 { m = r };
        }

        // A singular matrix gives the zero matrix.
        public Matrix4x4 inverse => N.Matrix4x4.Invert(m, out var inv) ? new Matrix4x4 { m = inv } : zero;

        // Affine transform of a point (rotation, scale, translation; no projective divide).
        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m.M11 * p.x + m.M21 * p.y + m.M31 * p.z + m.M41,
            m.M12 * p.x + m.M22 * p.y + m.M32 * p.z + m.M42,
            m.M13 * p.x + m.M23 * p.y + m.M33 * p.z + m.M43);
    }
}
