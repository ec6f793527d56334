// Stand-in for UnityEngine.Screen and SleepTimeout: a plain screen whose size, dpi and sleep timeout keep the values set on them.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        /// <summary>
        /// 0 means unknown, as the engine reports it where the system does not tell.
        /// </summary>
        public static float dpi { get; set; }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
