using System;
using System.IO;
using System.Linq;
using UnityEngine;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;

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

            // Level loading: the loader asset reads scene data from Resources (StreamingAssets comes with the
            // file system) and prefabs from their bundle; no level is loaded at the start.
            var sceneLoader = ScriptableObject.CreateInstance<CSSceneLoader>();
            SceneBuilder.SetField(sceneLoader, "runtimeSceneDataProvider", ScriptableObject.CreateInstance<CSSceneDeserializerDataProvider_Resources>());
            SceneBuilder.SetField(sceneLoader, "runtimePrefabsProvider", ScriptableObject.CreateInstance<CSSceneDeserializerPrefabsProvider_AssetBundle>());
            var level = scene.Root("Level");
            SceneBuilder.Add<SceneDeserializer>(level, ("_sceneLoader", sceneLoader));
            SceneBuilder.Add<CSSceneMetaDataCache>(level, ("cSSceneLoader", sceneLoader));
            SceneBuilder.Add<DeserializedRigidbodiesSnapshotComponentChecker>(level);

            return scene;
        }
    }
}
