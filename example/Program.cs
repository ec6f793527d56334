using System;
using System.IO;
using System.Linq;
using UnityEngine;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;

namespace Example
{
    /// <summary>
    /// The start: builds the start scene's systems, runs the frame loop and prints the log. Stops
    /// when the game calls Application.Quit or after the frame count given on the command line.
    /// Arguments: [frames (300)] [data folder (data/ beside the program)].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var frames = args.Length > 0 ? int.Parse(args[0]) : 300;
            var dataPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            Run(frames, dataPath);
            return 0;
        }

        public static int Run(int frames, string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            EngineHost.Start(dataPath);
            BuildStartScene().Load();
            var ran = EngineHost.Run(frames);
            Debug.Log($"[Start] {ran} frames run");
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<InitializationBehaviour>(true))
                Debug.Log($"[Start] {behaviour.GetType().Name} on {behaviour.name}: {behaviour.State}");
            return ran;
        }

        public static SceneBuilder BuildStartScene()
        {
            var scene = new SceneBuilder();

            var essentials = scene.Root("Essentials");
            SceneBuilder.Add<Persistent>(essentials);
            SceneBuilder.Add<SetStackTraceLogType>(essentials);
            SceneBuilder.Add<Config_Essentials>(essentials, ("applicationVersion", "1.0"));

            return scene;
        }
    }
}
