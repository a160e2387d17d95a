// Stand-in for UnityEngine.Random: the engine's random numbers, from a fixed seed so every run repeats.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random(0);

        /// <summary>
        /// The same seed gives a different sequence than in Unity, because this stub draws from
        /// System.Random and Unity uses an xorshift128 generator.
        /// </summary>
        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        private static float Value01() => (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); // 0..1, both inclusive

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * Value01();

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return minInclusive + s_Rng.Next(maxExclusive - minInclusive);
            if (minInclusive > maxExclusive) return maxExclusive + 1 + s_Rng.Next(minInclusive - maxExclusive);
            return minInclusive;
        }

        public static Quaternion rotation
        {
            get
            {
                // Uniformly distributed unit quaternion (Shoemake).
                double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2 * Math.PI, u3 = s_Rng.NextDouble() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
