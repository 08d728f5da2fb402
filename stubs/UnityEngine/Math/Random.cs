// Stand-in for the engine's math types, written from what the plug-in calls.
namespace UnityEngine
{
    // The engine's UnityEngine.Random: one generator with a fixed default seed, so runs repeat.
    public static class Random
    {
        private static System.Random s_Rng = new System.Random(12345);

        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        // 0..1, both ends inclusive.
        public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));

        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        // maxExclusive is never returned; if min > max the result is in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Rng.Next(min, max) : s_Rng.Next(max + 1, min + 1);
        }
    }
}
