// Stand-in for Unity.Mathematics.math (engine stand-in written for this project, not Unity's code).
#pragma warning disable CS8981 // lower-case type names, as Unity.Mathematics spells them
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = 3.14159265358979323846f;
        public const float PI2 = PI * 2f;
        public const float PIHALF = PI * 0.5f;
        public const float E = 2.71828182845904523536f;
        public const float EPSILON = 1.1920928955078125e-7f;
        public const float FLT_MIN_NORMAL = 1.175494351e-38f;
        public const float INFINITY = float.PositiveInfinity;
        public const float NAN = float.NaN;
        public const float TORADIANS = PI / 180f;
        public const float TODEGREES = 180f / PI;

        // ---- scalar and component-wise ----
        public static int abs(int x) => x < 0 ? -x : x;
        public static float abs(float x) => MathF.Abs(x);
        public static float2 abs(float2 x) => new float2(MathF.Abs(x.x), MathF.Abs(x.y));
        public static float3 abs(float3 x) => new float3(MathF.Abs(x.x), MathF.Abs(x.y), MathF.Abs(x.z));
        public static float4 abs(float4 x) => new float4(MathF.Abs(x.x), MathF.Abs(x.y), MathF.Abs(x.z), MathF.Abs(x.w));
        public static int2 abs(int2 x) => new int2(abs(x.x), abs(x.y));
        public static int3 abs(int3 x) => new int3(abs(x.x), abs(x.y), abs(x.z));

        // -1, 0 or 1 (0 for zero and NaN).
        public static float sign(float x) => x > 0f ? 1f : x < 0f ? -1f : 0f;
        public static float2 sign(float2 x) => new float2(sign(x.x), sign(x.y));
        public static float3 sign(float3 x) => new float3(sign(x.x), sign(x.y), sign(x.z));
        public static int sign(int x) => x > 0 ? 1 : x < 0 ? -1 : 0;

        public static int min(int a, int b) => a < b ? a : b;
        public static int max(int a, int b) => a > b ? a : b;
        public static uint min(uint a, uint b) => a < b ? a : b;
        public static uint max(uint a, uint b) => a > b ? a : b;
        public static float min(float a, float b) => MathF.Min(a, b);
        public static float max(float a, float b) => MathF.Max(a, b);
        public static float2 min(float2 a, float2 b) => new float2(min(a.x, b.x), min(a.y, b.y));
        public static float2 max(float2 a, float2 b) => new float2(max(a.x, b.x), max(a.y, b.y));
        public static float3 min(float3 a, float3 b) => new float3(min(a.x, b.x), min(a.y, b.y), min(a.z, b.z));
        public static float3 max(float3 a, float3 b) => new float3(max(a.x, b.x), max(a.y, b.y), max(a.z, b.z));
        public static float4 min(float4 a, float4 b) => new float4(min(a.x, b.x), min(a.y, b.y), min(a.z, b.z), min(a.w, b.w));
        public static float4 max(float4 a, float4 b) => new float4(max(a.x, b.x), max(a.y, b.y), max(a.z, b.z), max(a.w, b.w));
        public static int2 min(int2 a, int2 b) => new int2(min(a.x, b.x), min(a.y, b.y));
        public static int2 max(int2 a, int2 b) => new int2(max(a.x, b.x), max(a.y, b.y));

        public static int clamp(int x, int a, int b) => max(a, min(b, x));
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static float2 clamp(float2 x, float2 a, float2 b) => max(a, min(b, x));
        public static float3 clamp(float3 x, float3 a, float3 b) => max(a, min(b, x));
        public static float4 clamp(float4 x, float4 a, float4 b) => max(a, min(b, x));

        public static float saturate(float x) => clamp(x, 0f, 1f);
        public static float2 saturate(float2 x) => clamp(x, 0f, 1f);
        public static float3 saturate(float3 x) => clamp(x, 0f, 1f);
        public static float4 saturate(float4 x) => clamp(x, 0f, 1f);

        // Unclamped linear interpolation x + s * (y - x).
        public static float lerp(float x, float y, float s) => x + s * (y - x);
        public static float2 lerp(float2 x, float2 y, float s) => x + s * (y - x);
        public static float3 lerp(float3 x, float3 y, float s) => x + s * (y - x);
        public static float4 lerp(float4 x, float4 y, float s) => x + s * (y - x);
        public static float3 lerp(float3 x, float3 y, float3 s) => x + s * (y - x);
        public static float unlerp(float a, float b, float x) => (x - a) / (b - a);
        public static float remap(float a, float b, float c, float d, float x) => lerp(c, d, unlerp(a, b, x));
        public static float smoothstep(float a, float b, float x)
        {
            float t = saturate((x - a) / (b - a));
            return t * t * (3f - 2f * t);
        }
        public static float step(float y, float x) => x >= y ? 1f : 0f;

        public static float floor(float x) => MathF.Floor(x);
        public static float2 floor(float2 x) => new float2(MathF.Floor(x.x), MathF.Floor(x.y));
        public static float3 floor(float3 x) => new float3(MathF.Floor(x.x), MathF.Floor(x.y), MathF.Floor(x.z));
        public static float ceil(float x) => MathF.Ceiling(x);
        public static float2 ceil(float2 x) => new float2(MathF.Ceiling(x.x), MathF.Ceiling(x.y));
        public static float3 ceil(float3 x) => new float3(MathF.Ceiling(x.x), MathF.Ceiling(x.y), MathF.Ceiling(x.z));
        public static float round(float x) => MathF.Round(x);
        public static float3 round(float3 x) => new float3(MathF.Round(x.x), MathF.Round(x.y), MathF.Round(x.z));
        public static float frac(float x) => x - MathF.Floor(x);
        public static float fmod(float x, float y) => x % y;

        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float3 sqrt(float3 x) => new float3(MathF.Sqrt(x.x), MathF.Sqrt(x.y), MathF.Sqrt(x.z));
        public static float rsqrt(float x) => 1f / MathF.Sqrt(x);
        public static float rcp(float x) => 1f / x;
        public static float pow(float x, float y) => MathF.Pow(x, y);
        public static float exp(float x) => MathF.Exp(x);
        public static float log(float x) => MathF.Log(x);
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float tan(float x) => MathF.Tan(x);
        public static float asin(float x) => MathF.Asin(x);
        public static float acos(float x) => MathF.Acos(x);
        public static float atan(float x) => MathF.Atan(x);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float radians(float x) => x * TORADIANS;
        public static float3 radians(float3 x) => x * TORADIANS;
        public static float degrees(float x) => x * TODEGREES;
        public static float3 degrees(float3 x) => x * TODEGREES;

        public static bool isfinite(float x) => float.IsFinite(x);
        public static bool2 isfinite(float2 x) => new bool2(isfinite(x.x), isfinite(x.y));
        public static bool3 isfinite(float3 x) => new bool3(isfinite(x.x), isfinite(x.y), isfinite(x.z));
        public static bool4 isfinite(float4 x) => new bool4(isfinite(x.x), isfinite(x.y), isfinite(x.z), isfinite(x.w));
        public static bool isnan(float x) => float.IsNaN(x);
        public static bool3 isnan(float3 x) => new bool3(isnan(x.x), isnan(x.y), isnan(x.z));
        public static bool4 isnan(float4 x) => new bool4(isnan(x.x), isnan(x.y), isnan(x.z), isnan(x.w));

        public static bool all(bool2 x) => x.x && x.y;
        public static bool all(bool3 x) => x.x && x.y && x.z;
        public static bool all(bool4 x) => x.x && x.y && x.z && x.w;
        public static bool any(bool2 x) => x.x || x.y;
        public static bool any(bool3 x) => x.x || x.y || x.z;
        public static bool any(bool4 x) => x.x || x.y || x.z || x.w;

        // select(a, b, c): b where c is true, else a.
        public static int select(int a, int b, bool c) => c ? b : a;
        public static float select(float a, float b, bool c) => c ? b : a;
        public static float2 select(float2 a, float2 b, bool c) => c ? b : a;
        public static float3 select(float3 a, float3 b, bool c) => c ? b : a;
        public static float4 select(float4 a, float4 b, bool c) => c ? b : a;
        public static float3 select(float3 a, float3 b, bool3 c) => new float3(c.x ? b.x : a.x, c.y ? b.y : a.y, c.z ? b.z : a.z);
        public static float4 select(float4 a, float4 b, bool4 c) => new float4(c.x ? b.x : a.x, c.y ? b.y : a.y, c.z ? b.z : a.z, c.w ? b.w : a.w);

        public static float cmin(float2 x) => min(x.x, x.y);
        public static float cmin(float3 x) => min(min(x.x, x.y), x.z);
        public static float cmax(float2 x) => max(x.x, x.y);
        public static float cmax(float3 x) => max(max(x.x, x.y), x.z);
        public static float csum(float2 x) => x.x + x.y;
        public static float csum(float3 x) => x.x + x.y + x.z;

        // ---- vectors ----
        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float dot(float4 a, float4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static float length(float x) => MathF.Abs(x);
        public static float length(float2 x) => MathF.Sqrt(dot(x, x));
        public static float length(float3 x) => MathF.Sqrt(dot(x, x));
        public static float length(float4 x) => MathF.Sqrt(dot(x, x));
        public static float lengthsq(float x) => x * x;
        public static float lengthsq(float2 x) => dot(x, x);
        public static float lengthsq(float3 x) => dot(x, x);
        public static float lengthsq(float4 x) => dot(x, x);
        public static float distance(float a, float b) => MathF.Abs(b - a);
        public static float distance(float2 a, float2 b) => length(b - a);
        public static float distance(float3 a, float3 b) => length(b - a);
        public static float distancesq(float a, float b) => (b - a) * (b - a);
        public static float distancesq(float2 a, float2 b) => lengthsq(b - a);
        public static float distancesq(float3 a, float3 b) => lengthsq(b - a);

        // Not safe for zero vectors (gives NaN); see normalizesafe.
        public static float2 normalize(float2 x) => x * (1f / MathF.Sqrt(dot(x, x)));
        public static float3 normalize(float3 x) => x * (1f / MathF.Sqrt(dot(x, x)));
        public static float4 normalize(float4 x) => x * (1f / MathF.Sqrt(dot(x, x)));

        public static float2 normalizesafe(float2 x, float2 defaultvalue = default)
        {
            float len = dot(x, x);
            return len > FLT_MIN_NORMAL ? x * (1f / MathF.Sqrt(len)) : defaultvalue;
        }

        public static float3 normalizesafe(float3 x, float3 defaultvalue = default)
        {
            float len = dot(x, x);
            return len > FLT_MIN_NORMAL ? x * (1f / MathF.Sqrt(len)) : defaultvalue;
        }

        public static float3 forward() => new float3(0f, 0f, 1f);
        public static float3 back() => new float3(0f, 0f, -1f);
        public static float3 up() => new float3(0f, 1f, 0f);
        public static float3 down() => new float3(0f, -1f, 0f);
        public static float3 right() => new float3(1f, 0f, 0f);
        public static float3 left() => new float3(-1f, 0f, 0f);

        // ---- matrices ----
        public static float3 mul(float3x3 m, float3 v) => m.c0 * v.x + m.c1 * v.y + m.c2 * v.z;
        public static float3x3 mul(float3x3 a, float3x3 b) => new float3x3(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2));
        public static float3x3 transpose(float3x3 m) => new float3x3(
            new float3(m.c0.x, m.c1.x, m.c2.x), new float3(m.c0.y, m.c1.y, m.c2.y), new float3(m.c0.z, m.c1.z, m.c2.z));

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
        public static float length(quaternion q) => length(q.value);
        public static float lengthsq(quaternion q) => lengthsq(q.value);
        public static quaternion conjugate(quaternion q) => new quaternion(-q.value.x, -q.value.y, -q.value.z, q.value.w);

        // Conjugate divided by the squared length (non-finite for a zero quaternion).
        public static quaternion inverse(quaternion q)
        {
            float inv = 1f / dot(q.value, q.value);
            return new quaternion(-q.value.x * inv, -q.value.y * inv, -q.value.z * inv, q.value.w * inv);
        }

        // Non-finite for a zero quaternion; see normalizesafe.
        public static quaternion normalize(quaternion q) => new quaternion(q.value * (1f / MathF.Sqrt(dot(q.value, q.value))));

        public static quaternion normalizesafe(quaternion q) => normalizesafe(q, quaternion.identity);

        public static quaternion normalizesafe(quaternion q, quaternion defaultvalue)
        {
            float len = dot(q.value, q.value);
            return len > FLT_MIN_NORMAL ? new quaternion(q.value * (1f / MathF.Sqrt(len))) : defaultvalue;
        }

        public static float3 forward(quaternion q) => rotate(q, new float3(0f, 0f, 1f));
        public static float3 up(quaternion q) => rotate(q, new float3(0f, 1f, 0f));
        public static float3 right(quaternion q) => rotate(q, new float3(1f, 0f, 0f));

        // Normalized linear blend along the shorter arc.
        public static quaternion nlerp(quaternion q1, quaternion q2, float t)
        {
            float4 b = dot(q1, q2) < 0f ? -q2.value : q2.value;
            return normalize(new quaternion(lerp(q1.value, b, t)));
        }

        // Spherical blend along the shorter arc (nlerp when the two are nearly equal).
        public static quaternion slerp(quaternion q1, quaternion q2, float t)
        {
            float d = dot(q1, q2);
            float4 b = q2.value;
            if (d < 0f) { d = -d; b = -b; }
            if (d > 0.9995f) return normalize(new quaternion(lerp(q1.value, b, t)));
            float theta = MathF.Acos(d);
            float s = MathF.Sin(theta);
            float wa = MathF.Sin((1f - t) * theta) / s;
            float wb = MathF.Sin(t * theta) / s;
            return new quaternion(q1.value * wa + b * wb);
        }

        // Angle in radians between two unit quaternions.
        public static float angle(quaternion q1, quaternion q2)
        {
            float d = min(abs(dot(q1, q2)), 1f);
            return 2f * MathF.Acos(d);
        }
    }
}
