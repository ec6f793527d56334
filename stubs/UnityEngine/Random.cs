// Stand-in for UnityEngine.Random: Range over one shared System.Random (min and max inclusive for floats).
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) => (float)(random.NextDouble() * ((double)maxInclusive - minInclusive) + minInclusive);
    }
}
