// Stand-in for a fresh start of the player: EngineHost.Reset sets the screen, input, language,
// frame-rate, display, quality, GUI, 2D physics and loaded-scene stand-ins back to their start values.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static void ResetSettings()
        {
            GUI.Reset();
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Physics2D.simulationMode = SimulationMode2D.FixedUpdate;
            SceneManagement.SceneManager.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            Screen.dpi = 0f;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Screen.resolutions = Screen.DefaultResolutions();
            Screen.currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            QualitySettings.Reset();
            Input.touchCount = 0;
            Input.KeysDown.Clear();
            Input.MouseButtonsDown.Clear();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.isEditor = false;
            Application.systemLanguage = SystemLanguage.English;
            Application.targetFrameRate = -1;
        }
    }
}
