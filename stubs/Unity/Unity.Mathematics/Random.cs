// Stand-in for Unity.Mathematics.Random (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Mathematics
{
    // Small value-type generator (Marsaglia xorshift32). The state must never be zero.
    [Serializable]
    public struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            state = seed;
            if (seed == 0) throw new ArgumentException("Seed must be non-zero");
            NextState();
        }

        public void InitState(uint seed = 0x6E624EB7u)
        {
            if (seed == 0) throw new ArgumentException("Seed must be non-zero");
            state = seed;
            NextState();
        }

        // A generator for the given index (e.g. a job or entity index), with well-spread seeds.
        public static Random CreateFromIndex(uint index)
        {
            uint h = index + 0x9E3779B9u;
            h ^= h >> 16; h *= 0x7FEB352Du;
            h ^= h >> 15; h *= 0x846CA68Bu;
            h ^= h >> 16;
            return new Random(h == 0 ? 1u : h);
        }

        private uint NextState()
        {
            if (state == 0) throw new InvalidOperationException("Random used without a seed (state is zero)");
            uint t = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return t;
        }

        public bool NextBool() => (NextState() & 1) == 1;
        public uint NextUInt() => NextState() - 1u;
        public uint NextUInt(uint max) => (uint)(((ulong)NextState() * max) >> 32);
        public uint NextUInt(uint min, uint max) => min + (uint)(((ulong)NextState() * (max - min)) >> 32);

        public int NextInt() => (int)NextState() ^ int.MinValue;
        // [0, max)
        public int NextInt(int max) => (int)(((ulong)NextState() * (uint)max) >> 32);
        // [min, max)
        public int NextInt(int min, int max) => min + (int)(((ulong)NextState() * (uint)(max - min)) >> 32);

        // [0, 1)
        public float NextFloat() => (NextState() >> 8) * (1f / 16777216f);
        public float NextFloat(float max) => NextFloat() * max;
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);

        public float2 NextFloat2() => new float2(NextFloat(), NextFloat());
        public float2 NextFloat2(float2 max) => NextFloat2() * max;
        public float2 NextFloat2(float2 min, float2 max) => min + NextFloat2() * (max - min);
        public float3 NextFloat3() => new float3(NextFloat(), NextFloat(), NextFloat());
        public float3 NextFloat3(float3 max) => NextFloat3() * max;
        public float3 NextFloat3(float3 min, float3 max) => min + NextFloat3() * (max - min);

        // Uniform unit vector in the plane.
        public float2 NextFloat2Direction()
        {
            float a = NextFloat() * math.PI2;
            return new float2(MathF.Cos(a), MathF.Sin(a));
        }

        // Uniform unit vector on the sphere.
        public float3 NextFloat3Direction()
        {
            float z = NextFloat() * 2f - 1f;
            float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
            float a = NextFloat() * math.PI2;
            return new float3(MathF.Cos(a) * r, MathF.Sin(a) * r, z);
        }
    }
}
