using System;
using System.IO;
using System.Linq;
using UnityEngine;
using TMPro;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using ZALVETIA.Essentials.Font;
using ZALVETIA.Essentials.States;
using ZALVETIA.GameSDK.PlayerInput.Rewired;
using CheatGui = ZALVETIA.Essentials.CheatGui.CheatGui;
using ZALVETIA.Serializer;
using ZALVETIA.Snapshots;
using ZALVETIA.FileSystem;
using ZALVETIA.GamersNetwork;
using ZALVETIA.UserHandling;
using ZALVETIA.GameSDK.ConsistentPhysics;
using GALDAVIA.Entities;
using GALDAVIA.Entities.Humanoid;
using GALDAVIA.TacticalMode;
using System.Collections.Generic;
using ZALVETIA.GameSDK;
using ZALVETIA.GameSDK.Profiles;

namespace Example
{
    /// <summary>
    /// The start: builds the start scene's systems with SteamManager's licence check, runs the frame
    /// loop and prints the log. Stops when the game calls Application.Quit or after the frame count
    /// given on the command line.
    /// Arguments: [frames (300)] [data folder (data/ beside the program)], then the game's own
    /// parameters (e.g. -lang German).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var frames = args.Length > 0 ? int.Parse(args[0]) : 300;
            // The data folder is the second argument unless that is a parameter (e.g. "-lang German").
            var dataPath = args.Length > 1 && !args[1].StartsWith("-") ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            // SteamManager's [RuntimeInitializeOnLoadMethod]: the Steam language hook, called as the
            // engine calls it, before the scene loads; with SteamManager not initialized, LanguageSelector's
            // own timeout falls back.
            SteamManager.LanguageHook();
            Run(frames, dataPath, realTime: true);
            // The player closes after the last frame or the game's quit: the quit messages go out (the profile saves).
            if (!EngineHost.IsQuitting)
                EngineHost.Quit();
            return 0;
        }

        public static int Run(int frames, string dataPath, bool realTime = false)
        {
            Directory.CreateDirectory(dataPath);
            EngineHost.Start(dataPath);
            var scene = BuildStartScene();
            // The desktop (Steam) build's first scene holds SteamManager, the licence check: without a
            // running Steam client (or without owning the game) it quits the game.
            SceneBuilder.Add<SteamManager>(scene.Root("SteamManager"));
            scene.Load("MainMenu");
            var ran = RunFrames(frames, realTime);
            Debug.Log($"[Start] {ran} frames run");
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<InitializationBehaviour>(true))
                Debug.Log($"[Start] {behaviour.GetType().Name} on {behaviour.name}: {behaviour.State}" + (behaviour is ISingletonSystem system ? $", system {system.State}" : ""));
            var localizer = UnityEngine.Object.FindObjectOfType<ConfigurableLocalizer>();
            if (localizer != null)
                Debug.Log($"[Start] Language {localizer.CurrentLanguage} (selected {LanguageSelector.SelectedLanguage}): LC_MENU_TITLE = {Localizer.Text("LC_MENU_TITLE")}");
            var states = UnityEngine.Object.FindObjectOfType<StateManager>();
            if (states != null)
                Debug.Log($"[Start] States: Menu:{states.GetState("Menu")} Popup:{states.GetState("Popup")} Loading:{states.GetState("Loading")} Ingame:{states.GetState("Ingame")} BestPractices:{states.GetState("BestPractices")}");
            Debug.Log($"[Start] Physics loop: started {PhysicsStepper.SimulationStarted}, step {PhysicsStepper.Step}, time {PhysicsStepper.Time:0.00}");
            if (ProfilesHandler.DoesSingletonInstanceExist(false))
                Debug.Log($"[Start] Profile {ProfilesHandler.instance.ProfileState}, {Path.Combine(dataPath, ProfileStorage.serializedProfileFilename)} exists: {File.Exists(Path.Combine(dataPath, ProfileStorage.serializedProfileFilename))}");
            return ran;
        }

        /// <summary>
        /// Frames until the game asks to quit or the count is reached; the quit itself (the quit
        /// messages, every object destroyed) is left to the caller, after the systems' states are
        /// logged. In real time the frames come at the pace of the game clock (FrameDeltaTime each), as
        /// a player shows them, so that the game's waits in real time (e.g. LanguageSelector's 2 s for
        /// the language hook) end where they would.
        /// </summary>
        private static int RunFrames(int frames, bool realTime)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var ran = 0;
            // As in the engine, a quit asked for during a frame (or while the scene loads) ends the loop
            // once that frame is done.
            while (ran < frames)
            {
                EngineHost.Frame();
                ran++;
                if (EngineHost.QuitRequested)
                    break;
                var due = TimeSpan.FromSeconds(ran * EngineHost.FrameDeltaTime) - clock.Elapsed;
                if (realTime && due > TimeSpan.Zero)
                    System.Threading.Thread.Sleep(due);
            }
            return ran;
        }

        public static SceneBuilder BuildStartScene()
        {
            var scene = new SceneBuilder();

            var essentials = scene.Root("Essentials");
            SceneBuilder.Add<Persistent>(essentials);
            SceneBuilder.Add<SetStackTraceLogType>(essentials);
            SceneBuilder.Add<Config_Essentials>(essentials, ("applicationVersion", "1.0"));

            var localization = SceneBuilder.Child(essentials, "Localization");
            SceneBuilder.Add<ConfigurableLocalizer>(localization, ("localisations", LanguageConfigs()),
                ("_availableLanguages", Localizer.LanguageId.English | Localizer.LanguageId.German));
            SceneBuilder.Add<LanguageSelector>(localization);

            SceneBuilder.Add<ScreenBasedUIScaler>(essentials);
            SceneBuilder.Add<FontAssetRegistry>(essentials, ("fontAssets", new System.Collections.Generic.List<TMP_FontAsset> { new TMP_FontAsset { name = "LiberationSans SDF" } }));
            SceneBuilder.Add<StateManager>(SceneBuilder.Child(essentials, "States"), ("layerDefinitions", LayerDefinitions(
                ("Menu", "Main", new[] { "Main", "Options", "Levels" }),
                ("Popup", "", new[] { "Open" }),
                ("Ingame", "", new[] { "BuildMode", "TacticMode" }),
                ("SceneFader", "", new[] { "Fading" }),
                ("Loading", "", new[] { "Loading", "Loaded" }),
                ("BestPractices", "", new[] { "Tip_Waypoints", "Tip_Resources" }))));
            var audio = SceneBuilder.Child(essentials, "Audio");
            SceneBuilder.Add<AudioEventHandler_AudioTK>(audio);
            SceneBuilder.Add<AchievementSoundPlayer>(audio);

            var debug = SceneBuilder.Child(essentials, "Debug");
            SceneBuilder.Add<CheatGui>(debug);
            SceneBuilder.Add<DisplayFPS>(debug);

            // Controller input for the menus: Rewired with one "Menu" map, and the screen's focus stack
            // holding the navigator and its selection binding.
            Rewired.ReInput.Initialize(1, new[] { "Submit", "Cancel", "Up", "Down", "Left", "Right", "Horizontal", "Vertical" }, "Menu");
            var input = scene.Root("Input");
            SceneBuilder.Add<PointerTypeManager>(input);
            SceneBuilder.Add<RewiredControllerMapHandler>(input);
            SceneBuilder.Add<UnityEngine.EventSystems.EventSystem>(input);
            var camera = scene.Root("Main Camera");
            SceneBuilder.Add<Camera>(camera);
            camera.tag = "MainCamera";
            var screen = SceneBuilder.Child(input, "Screen");
            SceneBuilder.Add<InputFocusStack>(screen, ("focuserName", "Screen"));
            SceneBuilder.Add<RewiredSelectableRootBinding>(SceneBuilder.Child(screen, "SelectedRewiredSelectable"));
            SceneBuilder.Add<RewiredSelectablesNavigator_Generic>(SceneBuilder.Child(screen, "Navigator"));

            // Level loading: the loader asset reads scene data from Resources (StreamingAssets comes with the
            // file system) and prefabs from their bundle; no level is loaded at the start.
            var sceneLoader = ScriptableObject.CreateInstance<CSSceneLoader>();
            SceneBuilder.SetField(sceneLoader, "runtimeSceneDataProvider", ScriptableObject.CreateInstance<CSSceneDeserializerDataProvider_Resources>());
            SceneBuilder.SetField(sceneLoader, "runtimePrefabsProvider", ScriptableObject.CreateInstance<CSSceneDeserializerPrefabsProvider_AssetBundle>());
            var level = scene.Root("Level");
            SceneBuilder.Add<SceneDeserializer>(level, ("_sceneLoader", sceneLoader));
            SceneBuilder.Add<CSSceneMetaDataCache>(level, ("cSSceneLoader", sceneLoader));
            SceneBuilder.Add<DeserializedRigidbodiesSnapshotComponentChecker>(level);

            // Platform services: each takes its backend from an asset; this start runs without any
            // platform SDK (local files, the Debug gamer network, no user implementation).
            SceneBuilder.Add<UserContext>(scene.Root("UserContext"));
            SceneBuilder.Add<ZALVETIA.FileSystem.FileSystem>(scene.Root("FileSystem"),
                ("implementation", ScriptableObject.CreateInstance<MonoFileSystemHandler>()));
            SceneBuilder.Add<ZALVETIA.GamersNetwork.GamersNetwork>(scene.Root("GamersNetwork"),
                ("_implementation", ScriptableObject.CreateInstance<GamersNetworkImplementation_Debug>()),
                ("_achievements", AchievementIds.Select(NewAchievement).ToArray()),
                ("_leaderboards", new[] { "", "E1", "E2", "E3", "E4", "E5" }
                    .Select(chapter => NewLeaderboard("LowestResourceOverall" + chapter, Leaderboard.LeaderboardType.Lowest_Is_Better, 1)).ToArray()));

            // In-game systems: the consistent physics loop, stepped from the engine's fixed update once a level is loaded, and
            // its singleton services (entity registry, timers, jiggle bars, the humanoid movers, the vehicle
            // attachments).
            var inGame = scene.Root("InGame");
            SceneBuilder.Add<PhysicsStepperUpdater>(inGame);
            SceneBuilder.Add<PhysicsEntitiesRegistry>(inGame);
            SceneBuilder.Add<TimerHandler>(inGame);
            SceneBuilder.Add<JiggleHingeBarHandler>(inGame);
            SceneBuilder.Add<PhysicsObjectMover_LinearHumanoid>(inGame);
            SceneBuilder.Add<PhysicsObjectMover_Portal>(inGame);
            SceneBuilder.Add<HumanoidVehicleAttachmentHandler>(inGame);

            // Tactic mode: the level's characters, its ammunition, the decisions per character and waypoint
            // (stepped at order 28), with the binding of the decisions still to take and their reasons;
            // returning to the main menu wipes the saved decisions.
            SceneBuilder.Add<CharacterRegistry>(inGame);
            SceneBuilder.Add<LevelAmmunitionHandler>(inGame);
            SceneBuilder.Add<RootBinding<Dictionary<WaypointDecisionSlot, DecisionHandler.DecisionValidity>>>(SceneBuilder.Child(inGame, "DecisionInvalidities"),
                ("rootData", new Dictionary<WaypointDecisionSlot, DecisionHandler.DecisionValidity>()));
            SceneBuilder.Add<DecisionHandler>(inGame, ("clearSavedDecisionsOnLayerStates", new List<LayerState> { new LayerState("Menu", "Main") }));

            // Levels: the selected package and level, the levels with the player's progress, the finish
            // criteria of the loaded level, the achievements and leaderboards fed by the progress and the
            // tips for the selected level.
            var levels = scene.Root("Levels");
            SceneBuilder.Add<RootBinding<int>>(SceneBuilder.Child(levels, "SelectedLevelPackage"), ("rootData", 1));
            var levelList = Enumerable.Range(1, 16).Select(n => SceneBuilder.New<Level>(("levelNumber", n), ("levelNameLokaKey", $"LC_Level{n:00}"))).ToList();
            SceneBuilder.Add<RootBinding<Level>>(SceneBuilder.Child(levels, "SelectedLevel"), ("rootData", levelList[0]));
            SceneBuilder.Add<LevelsManager>(levels, ("levels", levelList), ("selectedPackageBindingName", "SelectedLevelPackage"));
            SceneBuilder.Add<GALDAVIA.Levels.StatisticsManager>(levels);
            SceneBuilder.Add<LevelFinishHandler>(levels);
            SceneBuilder.Add<AchievementsManager>(levels);
            SceneBuilder.Add<LeaderboardsManager>(levels);
            SceneBuilder.Add<BestPracticesManager>(levels, ("bestPractices", new List<BestPracticesManager.BestPractice>
            {
                SceneBuilder.New<BestPracticesManager.BestPractice>(("_name", "Tip_Waypoints")),
                SceneBuilder.New<BestPracticesManager.BestPractice>(("_name", "Tip_Resources"), ("_levelThreshold", 3)),
            }));

            // GameSDK: the savegame profile (Profile.dat through the file system) with the options, levels
            // and statistics sections (the Levels root stands first: they look its systems up), the
            // options facade, the display presets, the scene fader and the loading screen.
            var gameSdk = scene.Root("GameSDK");
            SceneBuilder.Add<Config_GameSDK>(gameSdk);
            SceneBuilder.Add<ProfilesHandler>(gameSdk);
            var options = SceneBuilder.Child(gameSdk, "Options");
            SceneBuilder.Add<OptionsProfile>(options);
            var progress = SceneBuilder.Child(gameSdk, "Progress");
            SceneBuilder.Add<GALDAVIA.Levels.LevelsProfile>(progress);
            SceneBuilder.Add<GALDAVIA.Levels.StatisticsProfile>(progress);
            SceneBuilder.Add<OptionsManager>(options, ("optionsEntries", new System.Collections.Generic.List<OptionEntry>()));
            SceneBuilder.Add<AAOptionsManager>(options, ("_aAPresets", Presets<AAOptionsManager.AAPreset>(("Off", 0), ("2xMSAA", 2), ("4xMSAA", 4), ("8xMSAA", 8))));
            SceneBuilder.Add<FPSOptionsManager>(options, ("fpsPresets", Presets<FPSOptionsManager.FPSPreset>(("30FPS", 30), ("60FPS", 60), ("Display", 0), ("Unlimited", -1))));
            SceneBuilder.Add<ShadowOptionsManager>(options, ("shadowPresets", new[] { ("Low", ShadowQuality.HardOnly, ShadowResolution.Low), ("Medium", ShadowQuality.All, ShadowResolution.Medium),
                ("High", ShadowQuality.All, ShadowResolution.High) }.Select(p => SceneBuilder.New<ShadowOptionsManager.ShadowPreset>(("presetName", p.Item1), ("presetDisplayNameLokaKey", "LC_SHADOWS_" + p.Item1.ToUpperInvariant()),
                ("fallback", ShadowAsset(p.Item2, p.Item3)))).ToList()));
            SceneBuilder.Add<ResolutionManager>(options);
            var fader = SceneBuilder.Child(gameSdk, "SceneFader");
            SceneBuilder.Add<SceneFader>(fader);
            SceneBuilder.Add<SceneFaderLayerSetter>(fader);
            var loading = SceneBuilder.Child(gameSdk, "Loading");
            SceneBuilder.Add<LoadingManager>(loading);
            SceneBuilder.Add<LoadingManagerLayerStateHandler>(loading, ("setWhileLoading", new System.Collections.Generic.List<LayerState> { new LayerState("Loading", "Loading") }),
                ("setWhenLoadingComplete", new System.Collections.Generic.List<LayerState> { new LayerState("Loading", "Loaded") }));

            return scene;
        }

        /// <summary>
        /// The AA or FPS presets of the options managers' inspector lists: name, display key and value.
        /// </summary>
        public static System.Collections.Generic.List<T> Presets<T>(params (string name, int value)[] presets) =>
            presets.Select(p => SceneBuilder.New<T>(("presetName", p.name), ("presetDisplayNameLokaKey", "LC_PRESET_" + p.name.ToUpperInvariant()), ("value", p.value))).ToList();

        public static ShadowOption ShadowAsset(ShadowQuality quality, ShadowResolution resolution)
        {
            var asset = ScriptableObject.CreateInstance<ShadowOption>();
            (asset.shadowQuality, asset.shadowResolution, asset.shadowProjection) = (quality, resolution, ShadowProjection.StableFit);
            return asset;
        }

        /// <summary>
        /// The languages the start offers: English and German, each with its table shipped in
        /// src/Assets/Localization (copied beside the program).
        /// </summary>
        public static ConfigurableLocalizer.LanguageConfig[] LanguageConfigs()
        {
            ConfigurableLocalizer.LanguageConfig Config(Localizer.LanguageId id, string culture, string name) =>
                SceneBuilder.New<ConfigurableLocalizer.LanguageConfig>(("languageId", id), ("_languageShort", culture), ("_localizedLanguageName", name),
                    ("_textFile", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization", id + ".txt")))));
            return new[] { Config(Localizer.LanguageId.English, "en-US", "English"), Config(Localizer.LanguageId.German, "de-DE", "Deutsch") };
        }

        /// <summary>
        /// The StateManager's layers (name, start state, allowed states), as its inspector holds them.
        /// </summary>
        public static System.Collections.IList LayerDefinitions(params (string layer, string state, string[] allowed)[] layers)
        {
            var type = typeof(StateManager).Assembly.GetType("ZALVETIA.Essentials.States.LayerDefinition");
            return SceneBuilder.ListOf(type, layers.Select(l => SceneBuilder.New(type, ("_layer", l.layer), ("_state", l.state),
                ("_allowedStates", l.allowed.ToList()))).ToArray());
        }

        /// <summary>
        /// The achievements AchievementsManager reports: chapters accomplished, chapters with all resource
        /// badges, unique enemies killed and the first enemy killed.
        /// </summary>
        public static readonly string[] AchievementIds = new[] { "One", "Two", "Three", "Four", "Five" }
            .SelectMany(n => new[] { $"Chapter{n}Accomplished", $"Chapter{n}AllResourceBadges" })
            .Concat(new[] { "UniqueEnemiesKilled1", "UniqueEnemiesKilled2", "FirstEnemyKilled" }).ToArray();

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
