// Stand-in for Unity's UnityEngine.Mathf and UnityEngine.Random (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        // 0 for no values.
        public static float Max(params float[] values)
        {
            float m = values.Length == 0 ? 0f : values[0];
            foreach (float v in values) if (v > m) m = v;
            return m;
        }

        // Rounding to the nearest value, halves to even (as System.Math.Round).
        public static float Round(float f) => MathF.Round(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        // Hermite interpolation between from and to (t clamped to 0..1).
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            return from + (to - from) * (t * t * (3f - 2f * t));
        }

        public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0f, length);
        public static float PingPong(float t, float length) => length - Math.Abs(Repeat(t, length * 2f) - length);
    }

    // Shared random source backed by System.Random.
    public static class Random
    {
        private static readonly System.Random s_Rng = new System.Random();

        // Int in [min, max); min when they are equal; a swapped range gives (max, min].
        public static int Range(int minInclusive, int maxExclusive) => minInclusive <= maxExclusive
            ? s_Rng.Next(minInclusive, maxExclusive)
            : maxExclusive + 1 + s_Rng.Next(0, minInclusive - maxExclusive);
    }
}
