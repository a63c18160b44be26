// Stand-in for Unity.Mathematics.Random (engine stand-in written for this project, not Unity's code).
namespace Unity.Mathematics
{
    // Small value-type generator (Marsaglia xorshift32). The state must never be zero.
    public struct Random
    {
        public uint state;

        public Random(uint seed)
        {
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
            uint t = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return t;
        }

        // [0, 1)
        public float NextFloat() => (NextState() >> 8) * (1f / 16777216f);
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);
    }
}
