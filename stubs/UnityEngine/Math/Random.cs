// Stand-in for the engine's math types, written from what the plug-in calls.
namespace UnityEngine
{
    // The engine's UnityEngine.Random: one generator with a fixed default seed, so runs repeat.
    public static class Random
    {
        private static System.Random s_Rng = new System.Random(12345);

        // 0..1, both ends inclusive.
        public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));

        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
