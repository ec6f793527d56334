// Stand-in for UnityEngine.Screen's display settings: the monitor's resolutions, the current one and
// the window mode; SetResolution keeps the size and mode it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Screen
    {
        /// <summary>
        /// The monitor's modes (a 1920x1080 display at 60 Hz unless the host sets others).
        /// </summary>
        public static Resolution[] resolutions { get; set; } = DefaultResolutions();

        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        /// <summary>
        /// The window gets the size and mode; in exclusive full screen the monitor's mode changes too.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            if (fullscreenMode == FullScreenMode.ExclusiveFullScreen)
                currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
        }

        internal static Resolution[] DefaultResolutions()
        {
            var list = new List<Resolution>();
            foreach (var (w, h) in new[] { (800, 600), (1024, 768), (1280, 720), (1280, 1024), (1366, 768), (1600, 900), (1920, 1080) })
                list.Add(new Resolution { width = w, height = h, refreshRate = 60 });
            return list.ToArray();
        }
    }
}
