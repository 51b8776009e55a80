// Stand-in for the Unity engine: Random (seedable xorshift128 generator).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }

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
        public static int seed { set => InitState(value); }
        public static State state { get => st; set => st = value; }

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

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(a), r * (float)Math.Sin(a));
            }
        }
        public static Quaternion rotation
        {
            get
            {
                float u = value, v = Range(0f, 2f * Mathf.PI), w = Range(0f, 2f * Mathf.PI);
                float a = (float)Math.Sqrt(1f - u), b = (float)Math.Sqrt(u);
                return new Quaternion(a * (float)Math.Sin(v), a * (float)Math.Cos(v), b * (float)Math.Sin(w), b * (float)Math.Cos(w));
            }
        }
    }
}
