// Stand-in for Unity's UnityEngine.Random (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    // Shared random source backed by System.Random (thread-safe).
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed)
        {
            lock (s_Lock) s_Rng = new System.Random(seed);
        }

        private static double NextDouble()
        {
            lock (s_Lock) return s_Rng.NextDouble();
        }

        // Random float in [0, 1] (both ends inclusive).
        public static float value
        {
            get
            {
                int n;
                lock (s_Lock) n = s_Rng.Next(0, 16777217);
                return n / 16777216f;
            }
        }

        // Float in [min, max], inclusive.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Int in [min, max); min when they are equal; a swapped range gives (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive)
            {
                lock (s_Lock) return s_Rng.Next(minInclusive, maxExclusive);
            }
            lock (s_Lock) return maxExclusive + 1 + s_Rng.Next(0, minInclusive - maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(NextDouble() * 2.0 * Math.PI);
                float r = MathF.Sqrt((float)NextDouble());
                return new Vector2(MathF.Cos(angle) * r, MathF.Sin(angle) * r);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = (float)(NextDouble() * 2.0 - 1.0);
                float angle = (float)(NextDouble() * 2.0 * Math.PI);
                float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(MathF.Cos(angle) * r, MathF.Sin(angle) * r, z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt((float)NextDouble());
    }
}
