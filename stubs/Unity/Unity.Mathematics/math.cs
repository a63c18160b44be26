// Stand-in for Unity.Mathematics.math (engine stand-in written for this project, not Unity's code).
#pragma warning disable CS8981 // lower-case type names, as Unity.Mathematics spells them
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = 3.14159265358979323846f;
        public const float PI2 = PI * 2f;
        public const float FLT_MIN_NORMAL = 1.175494351e-38f;

        // ---- scalar and component-wise ----
        public static float abs(float x) => MathF.Abs(x);
        public static float2 abs(float2 x) => new float2(abs(x.x), abs(x.y));
        public static float3 abs(float3 x) => new float3(abs(x.x), abs(x.y), abs(x.z));
        // -1, 0 or 1 (0 for zero and NaN).
        public static float sign(float x) => x > 0f ? 1f : x < 0f ? -1f : 0f;
        /// <summary>
        /// MathF.Min and MathF.Max return NaN when either argument is NaN, whereas Unity's math.min
        /// and math.max choose by a plain comparison and so return y when x is NaN; here clamp and
        /// saturate pass NaN through as well.
        /// </summary>
        public static float min(float a, float b) => MathF.Min(a, b);
        public static float max(float a, float b) => MathF.Max(a, b);
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static float saturate(float x) => clamp(x, 0f, 1f);
        // Unclamped linear interpolation x + s * (y - x).
        public static float4 lerp(float4 x, float4 y, float s) => x + s * (y - x);
        public static float floor(float x) => MathF.Floor(x);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float acos(float x) => MathF.Acos(x);
        public static float radians(float x) => x * (PI / 180f);
        public static bool isfinite(float x) => float.IsFinite(x);
        public static bool4 isfinite(float4 x) => new bool4(isfinite(x.x), isfinite(x.y), isfinite(x.z), isfinite(x.w));
        public static bool all(bool4 x) => x.x && x.y && x.z && x.w;

        // ---- vectors ----
        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float dot(float4 a, float4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float length(float2 x) => MathF.Sqrt(dot(x, x));
        public static float length(float3 x) => MathF.Sqrt(dot(x, x));
        public static float lengthsq(float2 x) => dot(x, x);
        public static float lengthsq(float3 x) => dot(x, x);
        public static float distance(float3 a, float3 b) => length(b - a);

        // The default value for vectors too short to normalize.
        public static float3 normalizesafe(float3 x, float3 defaultvalue = default)
        {
            float len = dot(x, x);
            return len > FLT_MIN_NORMAL ? x * (1f / MathF.Sqrt(len)) : defaultvalue;
        }

        public static float3 up() => new float3(0f, 1f, 0f);

        // ---- quaternions ----
        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 p = a.value, q = b.value;
            return new quaternion(
                p.w * q.x + p.x * q.w + p.y * q.z - p.z * q.y,
                p.w * q.y + p.y * q.w + p.z * q.x - p.x * q.z,
                p.w * q.z + p.z * q.w + p.x * q.y - p.y * q.x,
                p.w * q.w - p.x * q.x - p.y * q.y - p.z * q.z);
        }

        public static float3 mul(quaternion q, float3 v) => rotate(q, v);

        // v + 2w(u x v) + 2u x (u x v), u the vector part of q.
        public static float3 rotate(quaternion q, float3 v)
        {
            float3 u = q.value.xyz;
            float3 t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }

        public static float dot(quaternion a, quaternion b) => dot(a.value, b.value);

        // Conjugate divided by the squared length (non-finite for a zero quaternion).
        public static quaternion inverse(quaternion q)
        {
            float4 v = q.value * (1f / dot(q.value, q.value));
            return new quaternion(-v.x, -v.y, -v.z, v.w);
        }

        // Non-finite for a zero quaternion.
        public static quaternion normalize(quaternion q) => new quaternion(q.value * (1f / MathF.Sqrt(dot(q.value, q.value))));

        public static float3 forward(quaternion q) => rotate(q, new float3(0f, 0f, 1f));

        // Spherical blend along the shorter arc (normalized linear blend when the two are nearly equal).
        public static quaternion slerp(quaternion q1, quaternion q2, float t)
        {
            float d = dot(q1, q2);
            float4 b = q2.value;
            if (d < 0f) { d = -d; b = -b; }
            if (d > 0.9995f) return normalize(new quaternion(lerp(q1.value, b, t)));
            float theta = MathF.Acos(d);
            float s = MathF.Sin(theta);
            return new quaternion(q1.value * (MathF.Sin((1f - t) * theta) / s) + b * (MathF.Sin(t * theta) / s));
        }
    }
}
