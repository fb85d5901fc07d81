// Stand-in for UnityEngine.Random: a seedable System.Random behind Unity's Range/value.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // Inclusive on both ends, like Unity.
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        // Max exclusive; returns min when max <= min, like Unity.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
