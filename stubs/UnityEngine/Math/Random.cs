// Stand-in for the Unity engine: Random (seedable xorshift128 generator).
using System;

namespace UnityEngine
{
    /// <summary>
    /// The generator state is shared by all threads with no lock or main-thread check, unlike
    /// Unity, which throws when Random is called off the main thread.
    /// </summary>
    public static class Random
    {
        internal struct State { internal uint s0, s1, s2, s3; }

        static State st = Seeded(Environment.TickCount);

        static State Seeded(int seed)
        {
            // Spread the seed over four words with a linear congruential step.
            var s = new State { s0 = (uint)seed };
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        public static void InitState(int seed) { st = Seeded(seed); }

        static uint Next()
        {
            uint t = st.s0 ^ (st.s0 << 11);
            st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
            st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
            return st.s3;
        }

        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return min - (int)(Next() % (uint)(min - max));
            return min + (int)(Next() % (uint)(max - min));
        }
    }
}
