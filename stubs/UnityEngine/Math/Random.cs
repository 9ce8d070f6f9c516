// Stand-in for UnityEngine.Random (Unity engine): backed by System.Random with a settable seed, written from the game's callers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        /// <summary>
        /// Reseeding swaps in a new System.Random, not Unity's own generator, so a given seed
        /// repeats the same sequence within this stub but not the sequence Unity would produce for
        /// that seed.
        /// </summary>
        public static void InitState(int seed) => s_Random = new System.Random(seed);

        // 0..1 inclusive, like Unity.
        public static float value => (float)(s_Random.Next() / (double)(int.MaxValue - 1));

        // Max exclusive; with min > max the result lies in (max, min], as in Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return s_Random.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return minInclusive - s_Random.Next(0, minInclusive - maxExclusive);
            return minInclusive;
        }

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-6f) return v.normalized;
                }
            }
        }

        public static Quaternion rotation
        {
            get
            {
                while (true)
                {
                    var q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float n = Quaternion.Dot(q, q);
                    if (n > 1e-6f && n <= 1f) return q.normalized;
                }
            }
        }
    }
}
