// Stand-in for UnityEngine.Application: a Linux player whose data folder the host chooses
// (EngineHost.Start); Quit ends the host's frame loop; OpenURL records the address it was given.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32
    }

    public enum StackTraceLogType
    {
        None,
        ScriptOnly,
        Full
    }

    public static partial class Application
    {
        private static readonly Dictionary<LogType, StackTraceLogType> stackTraceLogTypes = new Dictionary<LogType, StackTraceLogType>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event Action quitting;

        /// <summary>
        /// platform and isEditor can be set here; in Unity both are read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static bool isEditor { get; set; }

        public static bool isPlaying => true;

        public static string version { get; internal set; } = "1.0";

        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");

        public static string dataPath => Path.Combine(persistentDataPath, "Data");

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>
        /// The addresses given to OpenURL, in order.
        /// </summary>
        public static List<string> OpenedURLs { get; } = new List<string>();

        internal static bool QuitRequested { get; set; }

        public static void Quit() => QuitRequested = true;

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            // Also logs the address; nothing is opened, whereas Unity hands it to the platform's
            // browser or handler.
            Debug.Log("OpenURL " + url);
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) => stackTraceLogTypes[logType] = stackTraceType;

        public static StackTraceLogType GetStackTraceLogType(LogType logType) => stackTraceLogTypes.TryGetValue(logType, out var type) ? type : StackTraceLogType.ScriptOnly;

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void RaiseQuitting() => quitting?.Invoke();
    }
}
