// Stand-in for UnityEngine.RenderSettings and FogMode: the scene's fog values, kept as set.
namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3,
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }

        public static Color fogColor { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;

        public static float fogDensity { get; set; } = 0.01f;

        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    }
}
