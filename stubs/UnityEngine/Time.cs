// Stand-in for UnityEngine.Time: frame count and clocks advanced by the host's frame loop
// (EngineHost), one fixed frame length a frame.
namespace UnityEngine
{
    public static partial class Time
    {
        public static int frameCount { get; internal set; }

        public static float time { get; internal set; }

        public static float unscaledTime { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float smoothDeltaTime => deltaTime;

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedTime { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        public static bool inFixedTimeStep { get; internal set; }
    }
}
