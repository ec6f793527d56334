using System;
using System.IO;
using System.Linq;
using UnityEngine;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using ZALVETIA.FileSystem;
using ZALVETIA.GamersNetwork;
using ZALVETIA.UserHandling;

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
                Debug.Log($"[Start] {behaviour.GetType().Name} on {behaviour.name}: {behaviour.State}" + (behaviour is ISingletonSystem system ? $", system {system.State}" : ""));
            return ran;
        }

        public static SceneBuilder BuildStartScene()
        {
            var scene = new SceneBuilder();

            var essentials = scene.Root("Essentials");
            SceneBuilder.Add<Persistent>(essentials);
            SceneBuilder.Add<SetStackTraceLogType>(essentials);
            SceneBuilder.Add<Config_Essentials>(essentials, ("applicationVersion", "1.0"));

            // Platform services: each takes its backend from an asset; this start runs without any
            // platform SDK (local files, the Debug gamer network, no user implementation).
            SceneBuilder.Add<UserContext>(scene.Root("UserContext"));
            SceneBuilder.Add<ZALVETIA.FileSystem.FileSystem>(scene.Root("FileSystem"),
                ("implementation", ScriptableObject.CreateInstance<MonoFileSystemHandler>()));
            SceneBuilder.Add<ZALVETIA.GamersNetwork.GamersNetwork>(scene.Root("GamersNetwork"),
                ("_implementation", ScriptableObject.CreateInstance<GamersNetworkImplementation_Debug>()),
                ("_achievements", new[] { NewAchievement("FirstEnemyKilled"), NewAchievement("ChapterOneAccomplished") }),
                ("_leaderboards", new[] { NewLeaderboard("LowestResourceOverall", Leaderboard.LeaderboardType.Lowest_Is_Better, 1) }));

            return scene;
        }

        /// <summary>
        /// An achievement as the GamersNetwork asset lists it, with its id on the Debug network.
        /// </summary>
        public static Achievement NewAchievement(string id)
        {
            var achievement = new Achievement();
            SceneBuilder.SetField(achievement, "_achievementId", id);
            SceneBuilder.SetField(achievement, "remoteAchievementIds", RemoteIds(id));
            return achievement;
        }

        public static Leaderboard NewLeaderboard(string id, Leaderboard.LeaderboardType type, int minReportScore)
        {
            var leaderboard = new Leaderboard();
            SceneBuilder.SetField(leaderboard, "_leaderboardId", id);
            SceneBuilder.SetField(leaderboard, "leaderboardType", type);
            SceneBuilder.SetField(leaderboard, "minReportScore", minReportScore);
            SceneBuilder.SetField(leaderboard, "remoteLeaderboardIds", RemoteIds(id));
            return leaderboard;
        }

        private static SerializableStringDictionary RemoteIds(string id)
        {
            var ids = new SerializableStringDictionary();
            ids.Add(GamersNetworkImplementation_Debug.DEBUG_IMPLEMENTATION_ID, id);
            return ids;
        }
    }
}
