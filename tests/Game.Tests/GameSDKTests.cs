/*
 * Brings up the GameSDK layer by building and loading the start scene. It then checks profile
 * persistence, saved options and presets, savegame deletion, scene fading, the loading screen,
 * sound and scene-event hooks, and the Steam-dependent start-up when no Steam client is available.
 * Start builds the scene, lets an optional callback adjust its objects before they wake, loads it
 * and runs five frames. Persistence tests call EngineHost.Reset with the same DataPath and then
 * Start again, so the next start reads what the last one saved. CaptureLog collects engine log
 * messages of one type until Dispose removes the handler. GameSDKOptionsTests injects option rows
 * into OptionsManager before the scene wakes and builds an options screen around them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Coroutines.CustomCoroutines;
using ZALVETIA.Essentials.States;
using ZALVETIA.GameSDK;
using ZALVETIA.GameSDK.Audio;
using ZALVETIA.GameSDK.Profiles;
using ZALVETIA.UserHandling;

namespace Game.Tests
{
    /// <summary>
    /// The GameSDK jobs (003) through the start's scene: savegame profile, options store, delete
    /// savegame, scene fading, loading screen, sound and scene-event hooks; and the Steam start-up.
    /// </summary>
    public class GameSDKTests : EngineTest
    {
        /// <summary>
        /// The file name comes from ProfileStorage, so the tests read and corrupt the same file the
        /// handler writes.
        /// </summary>
        private string ProfileFile => Path.Combine(DataPath, ProfileStorage.serializedProfileFilename);

        /// <summary>
        /// Looked up on every read, so after Reset and Start it returns the new scene's profile.
        /// </summary>
        private static OptionsProfile Profile => UnityEngine.Object.FindObjectOfType<OptionsProfile>();

        /// <summary>
        /// The start's scene, loaded, after a few frames (the profile handler ignores app events in
        /// its first frames); before runs on the scene's objects before they wake.
        /// </summary>
        internal static void Start(Action before = null)
        {
            var scene = Program.BuildStartScene();
            // Runs between building and loading, so fields and components added here exist when
            // the scene's objects wake.
            before?.Invoke();
            scene.Load();
            Frames(5);
        }

        /// <summary>
        /// Kept so Dispose can remove the handler from the static log event after the test.
        /// </summary>
        private Application.LogCallback capture;

        private List<string> CaptureLog(LogType type)
        {
            var log = new List<string>();
            // Only messages of the requested type are kept, such as errors for the checks on
            // failure texts.
            capture = (text, stack, t) => { if (t == type) log.Add(text); };
            Application.logMessageReceived += capture;
            return log;
        }

        public override void Dispose()
        {
            // Removing a null handler from a delegate has no effect, so tests that never captured
            // also dispose without error.
            Application.logMessageReceived -= capture;
            base.Dispose();
        }

        [Fact]
        public void TheProfileIsCreatedSavedOnPauseAndQuitAndReadAtTheNextStart()
        {
            Start();
            var handler = ProfilesHandler.instance;
            // The first start is expected to leave a loaded profile and its file in the fresh data
            // folder.
            Assert.Equal(ProfilesHandler.State.Loaded, handler.ProfileState);
            Assert.True(File.Exists(ProfileFile));
            var states = new List<ProfilesHandler.State>();
            // Records the state at each change so the phases of each save can be counted.
            handler.Changed += _ => states.Add(handler.ProfileState);

            Profile.MusicVolume = 0.25f;
            // The pause saves inside the message: Saving and then Loaded are both recorded before
            // it returns.
            EngineHost.SendMessageToAll("OnApplicationPause", true);
            Assert.Equal(new[] { ProfilesHandler.State.Saving, ProfilesHandler.State.Loaded }, states);
            // Snapshot compared after the second pause to show that pause wrote nothing.
            var saved = File.ReadAllBytes(ProfileFile);
            // A further pause while paused (JustPaused) does not save.
            Profile.MusicVolume = 0.5f;
            EngineHost.SendMessageToAll("OnApplicationPause", true);
            Assert.True(AppStateHandler.JustPaused);
            Assert.Equal(saved, File.ReadAllBytes(ProfileFile));
            // Events in the 5 frames after a resume are ignored; the quit after them saves.
            EngineHost.SendMessageToAll("OnApplicationPause", false);
            Frames(5);
            // (The engine's quit message; EngineHost.Quit would also end the change queue for later tests.)
            EngineHost.SendMessageToAll("OnApplicationQuit");
            // Four changes: Saving and Loaded for the first pause, and again for the quit; the
            // second pause adds none.
            Assert.Equal(4, states.Count);

            // The same DataPath keeps the files, so the next start reads the quit's save holding
            // 0.5.
            EngineHost.Reset(DataPath);
            Start();
            Assert.Equal(0.5f, Profile.MusicVolume);
        }

        [Fact]
        public void ACorruptProfileIsReplacedByTheInitialProfile()
        {
            Start();
            Profile.MusicVolume = 0.25f;
            ProfilesHandler.instance.SaveProfile();
            EngineHost.Reset(DataPath);
            var bytes = File.ReadAllBytes(ProfileFile);
            // XOR with 0xFF flips every bit of the second-to-last byte, keeping the length while
            // making the data fail, as the logged error expects, with ChecksumMismatch.
            bytes[^2] ^= 0xFF;
            File.WriteAllBytes(ProfileFile, bytes);
            var errors = CaptureLog(LogType.Error);

            Start();
            Assert.Contains("[ProfilesHandler] Profile Deserialization failed: ChecksumMismatch", errors);
            // The volume of 1 shows the corrupt data was dropped for the initial profile. The file
            // now differs from the corrupt bytes, so the replacement was written.
            Assert.Equal(1f, Profile.MusicVolume);
            Assert.NotEqual(bytes, File.ReadAllBytes(ProfileFile));

            // A profile that cannot be read (held by another process) is kept: no save writes over it.
            Profile.MusicVolume = 0.25f;
            ProfilesHandler.instance.SaveProfile();
            EngineHost.Reset(DataPath);
            // FileShare.None keeps the engine from opening the file during this start, so the
            // profile comes up with initial values; the handle closes right after Start.
            using (File.Open(ProfileFile, FileMode.Open, FileAccess.Read, FileShare.None))
                Start();
            Assert.Equal(1f, Profile.MusicVolume);
            // The lock is released by now, yet the 0.25 read after the next start shows this pause
            // still wrote nothing.
            EngineHost.SendMessageToAll("OnApplicationPause", true);
            EngineHost.Reset(DataPath);
            Start();
            Assert.Equal(0.25f, Profile.MusicVolume);
        }

        [Fact]
        public void OptionsSurviveASaveAndANewStartAndReachTheConfigEvaluators()
        {
            Start();
            var options = OptionsManager.instance;
            (options.MusicVolume, options.SFXVolume, options.VoiceVolume) = (0.1f, 0.2f, 0.3f);
            (options.DigitalCursorSensitivity, options.DigitalPanSensitivity, options.DigitalZoomSensitivity) = (1.5f, 2f, 2.5f);
            options.ShowNotifications = false;
            Profile.TutorialsEnabled = false;
            Profile.PostFxPreset = "Soft";
            // Presets are chosen by name and stored by name in the profile, as the check after the
            // restart reads them back.
            AAOptionsManager.instance.SetQualityToPreset("4xMSAA");
            FPSOptionsManager.instance.SetFPSToPreset("60FPS");
            ShadowOptionsManager.instance.SetQualityToPreset("High");
            ProfilesHandler.instance.SaveProfile();

            EngineHost.Reset(DataPath);
            Start();
            // Read after the restart, these show the saved options reached the GameSDK config
            // values.
            Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 1.5f, 2f, 2.5f }, new[] { Config_GameSDK.MusicVolume, Config_GameSDK.SFXVolume, Config_GameSDK.VoiceVolume,
                Config_GameSDK.DigitalCursorSensitivity, Config_GameSDK.DigitalPanSensitivity, Config_GameSDK.DigitalZoomSensitivity });
            Assert.False(OptionsManager.instance.ShowNotifications);
            Assert.False(Profile.TutorialsEnabled);
            Assert.Equal(("Soft", "4xMSAA", "60FPS", "High"), (Profile.PostFxPreset, Profile.AAPreset, Profile.FpsPreset, Profile.ShadowPreset));
            // The 4xMSAA preset is expected as a sample count of 4, and 60FPS as a frame rate of
            // 60 from the essentials evaluator.
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.Equal(60, Config_Essentials.highFPSEval());
        }

        [Fact]
        public void DeleteSavegameClearsSavesAndRestarts()
        {
            Start();
            // MakeWith adds a Button next to the delete component; one frame sets it up before the
            // click.
            var button = MakeWith<DeleteSavegameButton>("Delete", typeof(Button));
            Frames(1);
            // The file is removed and the scene list cleared first, so the checks see only what
            // the click recreates and loads.
            File.Delete(ProfileFile);
            SceneManager.LoadedSceneNames.Clear();

            button.GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.True(File.Exists(ProfileFile));
            Assert.Equal(ProfilesHandler.State.Loaded, ProfilesHandler.instance.ProfileState);
            // The click is expected to load one scene, recorded as "#0", and to leave a freshly
            // saved profile in Loaded state.
            Assert.Equal(new[] { "#0" }, SceneManager.LoadedSceneNames);
        }

        [Fact]
        public void SceneFaderFadesOutLoadsTheSceneAndIsFadedInWhenItArrives()
        {
            Start();
            var fader = SceneFader.instance;
            // Built inactive so the CanvasGroup already exists when SceneFaderAlphaSetter wakes.
            var overlay = new GameObject("Overlay");
            overlay.SetActive(false);
            var group = overlay.AddComponent<CanvasGroup>();
            overlay.AddComponent<SceneFaderAlphaSetter>();
            overlay.SetActive(true);
            var states = UnityEngine.Object.FindObjectOfType<StateManager>();
            var announced = new List<string>();
            Action<string> announce = announced.Add;
            // WillChangeScene is static; the finally removes the handler so later tests do not
            // record into this list.
            SceneFader.WillChangeScene += announce;
            try
            {
                fader.LoadScene("Level1", false);
                // Six frames into the fade-out, alpha is expected partway, between 0.3 and 0.7,
                // with raycasts blocked and the Fading state set on the SceneFader layer.
                Frames(6);
                Assert.Equal(SceneFader.FadeState.FadingOut, fader.State);
                Assert.InRange(group.alpha, 0.3f, 0.7f);
                Assert.True(group.blocksRaycasts);
                Assert.Equal("Fading", states.GetState("SceneFader"));
                // A request during the fade is dropped.
                fader.LoadScene("Level2", false);
                // These frames finish the fade-out, the load and the fade-in; only Level1 is
                // announced, so the Level2 request never reached a load.
                Frames(8);
                Assert.Equal(SceneFader.FadeState.FadedIn, fader.State);
                Assert.Equal(new[] { "Level1" }, announced);
                Assert.Equal("Level1", SceneManager.LoadedSceneNames.Last());
                Assert.Equal(0f, group.alpha);
                Assert.False(group.blocksRaycasts);
                Assert.Equal("", states.GetState("SceneFader"));
                // Without a fade-out duration the overlay is shown at once and cleared when the scene arrives.
                SceneBuilder.SetField(fader, "fadeOutDuration", 0f);
                SceneManager.LoadedSceneNames.Clear();
                fader.LoadScene("Level1", false);
                Frames(2);
                Assert.Equal((SceneFader.FadeState.FadedIn, "Level1", 0f), (fader.State, SceneManager.LoadedSceneNames.Single(), group.alpha));
            }
            finally
            {
                SceneFader.WillChangeScene -= announce;
            }

            // The 0.05 second delay has not passed yet, so right after creation Level1 is still
            // the last scene.
            Make<LoadSceneOnEnable>("Credits", null, ("sceneName", "Credits"), ("loadDelay", 0.05f));
            Assert.Equal("Level1", SceneManager.LoadedSceneNames.Last());
            // It loads after its delay in real time (a Task.Delay resuming on the frame loop).
            for (var i = 0; i < 100 && SceneManager.LoadedSceneNames.Last() != "Credits"; i++)
            {
                // Each pass sleeps 20 ms of real time and then runs a frame, for at most 100
                // passes, so the delay can elapse and its continuation run.
                System.Threading.Thread.Sleep(20);
                Frames(1);
            }
            Assert.Equal("Credits", SceneManager.LoadedSceneNames.Last());
        }

        [Fact]
        public void TheLoadingScreenWaitsAfterTheSceneLoadRunsItsSyncsAndSetsTheLayers()
        {
            // Passing true to FindObjectsOfType finds the loading manager while still inactive, so
            // the sync component is added before it wakes.
            Start(() => SceneBuilder.Add<ProfilesHandlerLoadingManagerSync>(UnityEngine.Object.FindObjectsOfType<LoadingManager>(true)[0].gameObject));
            var loading = UnityEngine.Object.FindObjectOfType<LoadingManager>();
            var layers = UnityEngine.Object.FindObjectOfType<StateManager>();
            var seen = new List<LoadingManager.LoadingState>();
            loading.Changed += _ => seen.Add(loading.State);
            Assert.Equal(LoadingManager.LoadingState.Unloaded, loading.State);
            Assert.Equal("Loading", layers.GetState("Loading"));
            // Made as a child of the loading manager's object; one frame sets it up before syncing
            // starts.
            var wait = Make<WaitForLoadingManager>("Wait", loading.transform);
            Frames(1);
            wait.StartSyncronization(SyncMode.Parallel);

            Frames(30);
            // The handler was added while the state was Unloaded, so only the later Ready, Loading
            // and Loaded transitions are recorded within the thirty frames.
            Assert.Equal(new[] { LoadingManager.LoadingState.Ready, LoadingManager.LoadingState.Loading, LoadingManager.LoadingState.Loaded }, seen);
            Assert.Equal(SyncState.Synced, UnityEngine.Object.FindObjectOfType<ProfilesHandlerLoadingManagerSync>().SyncState);
            Frames(1);
            // The waiter reports Synced one frame after the profile sync has, and the Loading
            // layer ends as Loaded.
            Assert.Equal(SyncState.Synced, wait.SyncState);
            Assert.Equal("Loaded", layers.GetState("Loading"));
        }

        /// <summary>
        /// Records each play request instead of sounding it, so the order of ids and the parent
        /// passed can be checked.
        /// </summary>
        private class AudioRecorder : InitializationBehaviour, IAudioEventHandler
        {
            public readonly List<(string id, Transform parent)> Played = new List<(string, Transform)>();

            public void Play(string id, Transform parent = null) => Played.Add((id, parent));
        }

        /// <summary>
        /// Lets the test raise scene events by hand for the delegator and spawner on the same
        /// object.
        /// </summary>
        private class SceneEvents : MonoBehaviour, ISceneEventDispatcher
        {
            public event Action<string, Vector3, Transform> SceneEvent;

            public void Raise(string id, Vector3 position, Transform parent) => SceneEvent?.Invoke(id, position, parent);
        }

        /// <summary>
        /// Concrete int binding for BindingDataChangedSound to attach to.
        /// </summary>
        private class IntBinding : RootBinding<int>
        {
        }

        [Fact]
        public void SoundHooksPlayThroughTheAudioServiceAndSceneEventsReachTheirListeners()
        {
            var audio = Make<AudioRecorder>("Audio");
            var button = MakeWith<SoundButton>("Button", typeof(Button), ("audioEventHandlerName", "Audio"), ("audioId", "click"));
            // Its handler name matches no object, so its click is expected to record nothing.
            var silent = MakeWith<SoundButton>("Silent", typeof(Button), ("audioEventHandlerName", "NoAudio"), ("audioId", "never"));
            var onEnable = Make<PlaySound>("Jingle", null, ("audioEventHandlerName", "Audio"), ("audioId", "jingle"), ("isParented", true));
            // With ignoreFirstTimeSet, only the second of the two sets below is expected to play
            // "tick".
            var bound = MakeWith<BindingDataChangedSound>("Counter", typeof(IntBinding), ("audioEventHandlerName", "Audio"), ("audioId", "tick"), ("ignoreFirstTimeSet", true));
            Frames(2);
            // Without its service a hook plays nothing.
            silent.GetComponent<Button>().onClick.Invoke();
            button.GetComponent<Button>().onClick.Invoke();
            var binding = bound.GetComponent<IntBinding>();
            binding.SetImmediate(1);
            binding.SetImmediate(2);

            var prefab = new GameObject("Spark");
            prefab.SetActive(false);
            // Maps the "spark" event id to the inactive prefab the spawner clones.
            var mapping = SceneBuilder.New<EventObjectSpawner_Generic.SpawnObjectMapping>(("eventID", "spark"), ("_prefab", prefab));
            var emitter = new GameObject("Emitter");
            emitter.SetActive(false);
            var events = emitter.AddComponent<SceneEvents>();
            // "quiet" is ignored by the audio delegator, so raising it plays nothing.
            SceneBuilder.Add<AudioEventDelegator>(emitter, ("ignoreEvents", new List<string> { "quiet" }));
            SceneBuilder.Add<EventObjectSpawner_Generic>(emitter, ("spawnConfig", new List<EventObjectSpawner_Generic.SpawnObjectMapping> { mapping }));
            emitter.SetActive(true);
            Frames(1);
            var parent = new GameObject("Parent").transform;
            events.Raise("spark", new Vector3(1, 2, 0), parent);
            events.Raise("quiet", Vector3.zero, null);

            // Traced order: "jingle" plays when PlaySound is enabled during set-up, "click" comes
            // from the button, "tick" from the second set, and "spark" from the raised event.
            // "never" and "quiet" are absent.
            Assert.Equal(new[] { "jingle", "click", "tick", "spark" }, audio.Played.Select(p => p.id));
            // With isParented, PlaySound passes its own transform as the parent.
            Assert.Same(onEnable.transform, audio.Played[0].parent);
            // The clone is placed under the event's parent at its position; Instantiate names it
            // with the "(Clone)" suffix.
            var spark = parent.GetChild(0);
            Assert.Equal("Spark(Clone)", spark.name);
            Assert.Equal(new Vector3(1, 2, 0), spark.position);
        }

        [Fact]
        public void TheStartStopsAtTheLicenceCheckWithoutTheSteamClient()
        {
            var errors = CaptureLog(LogType.Error);
            // Without the Steam client, Run returns 1 and asks to quit. The manager stays
            // NotInitialized, DLC checks return false, and the failed SteamClient.Init is logged
            // as an error.
            Assert.Equal(1, Program.Run(300, DataPath));
            Assert.True(EngineHost.QuitRequested);
            var steam = UnityEngine.Object.FindObjectOfType<SteamManager>();
            Assert.Equal(SystemState.NotInitialized, steam.State);
            Assert.False(steam.DLCUnlocked(481));
            Assert.Contains(errors, e => e.StartsWith("[SteamManager] Exception calling SteamClient.Init()"));
        }

        [Fact]
        public void TheStartTakesAParameterAfterTheFrameCountAsNoDataFolder()
        {
            // Runs the built program as a separate dotnet process so its own argument handling and
            // console output are exercised.
            var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "300", "-lang", "German" })
                start.ArgumentList.Add(argument);
            using var process = System.Diagnostics.Process.Start(start);
            // Output is read to the end before WaitForExit, so a full output pipe cannot stall the
            // child process.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Contains("[Start] 1 frames run", output);
            // With "-lang German" following the frame count, the profile is expected in the
            // default "data" folder under the base directory.
            Assert.Contains($"Profile Loaded, {Path.Combine(AppContext.BaseDirectory, "data", ProfileStorage.serializedProfileFilename)} exists: True", output);
        }

        [Fact]
        public void TheSteamUserFailsWithoutSteamSoTheUserContextStaysUninitialized()
        {
            var errors = CaptureLog(LogType.Error);
            // The SteamUser asset is set as the context's implementation before the context wakes.
            var context = Make<UserContext>("UserContext", null, ("_implementation", ScriptableObject.CreateInstance<SteamUser>()));
            Frames(3);
            // Initialize throws without Steam, so the context stays Uninitialized with no current
            // user.
            Assert.Equal(SystemState.Uninitialized, context.State);
            Assert.Null(context.CurrentUser);
            Assert.Contains(errors, e => e.StartsWith("[SteamUser] Exception in Initialize"));
        }

        [Fact]
        public void WithoutSteamTheLanguageHookTimesOutAndTheSystemLanguageIsUsed()
        {
            var errors = CaptureLog(LogType.Error);
            // Gives the fallback a known system language, German, to switch to.
            Application.systemLanguage = SystemLanguage.German;
            // Installs the Steam hook into LanguageSelector; the finally clears it so later tests
            // start without one.
            SteamManager.LanguageHook();
            try
            {
                var localizer = LocalizationTests.MakeLocalizer();
                Make<LanguageSelector>("selector");
                Frames(2);
                // Two frames in, the localizer still holds English while the hook is waiting.
                Assert.Equal(Localizer.LanguageId.English, localizer.CurrentLanguage);
                // The timeout is counted in real time, which running frames alone does not
                // advance.
                System.Threading.Thread.Sleep(2200);
                // The timeout resumes on the frame loop once the thread pool (kept busy by the waiting hook) fires it.
                for (var i = 0; i < 50 && localizer.CurrentLanguage != Localizer.LanguageId.German; i++)
                {
                    System.Threading.Thread.Sleep(20);
                    Frames(1);
                }
                Assert.Contains("[LanguageSelector] CacheAutoLanguageID timed out getting language from LanguageHook!", errors);
                Assert.Equal(Localizer.LanguageId.German, localizer.CurrentLanguage);
            }
            finally
            {
                LanguageSelector.LanguageHook = null;
            }
        }
    }
}

namespace Game.Tests
{
    /// <summary>
    /// The options screen and the display settings (003) on the start's option managers.
    /// </summary>
    public class GameSDKOptionsTests : EngineTest
    {
        /// <summary>
        /// Inactive holder, so row prefabs do not wake until the screen clones them.
        /// </summary>
        private readonly GameObject prefabs;

        public GameSDKOptionsTests()
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }

        /// <summary>
        /// An options row prefab: the entry with its control on a child; kept under an inactive holder.
        /// </summary>
        private OptionEntry Row<TEntry>(Type control, string property = null, params PlatformHelper.Platform[] platforms) where TEntry : AOptionEntry
        {
            var row = new GameObject(typeof(TEntry).Name);
            row.transform.SetParent(prefabs.transform, false);
            SceneBuilder.Child(row, "Control").AddComponent(control);
            if (property == null) SceneBuilder.Add<TEntry>(row); else SceneBuilder.Add<TEntry>(row, ("optionPropertyName", property));
            // Rows given no platforms default to Linux alone. In the first test the PS4-only row
            // is expected not to be built, which leaves 4 of the 5 rows.
            return new OptionEntry { optionPrefab = row, available = (platforms.Length > 0 ? platforms : new[] { PlatformHelper.Platform.Linux }).ToList() };
        }

        /// <summary>
        /// Single fails if the screen built none or several controls of that type.
        /// </summary>
        private static T Built<T>(OptionsViewCreator creator) where T : Component => creator.GetComponentsInChildren<T>(true).Single();

        private OptionsViewCreator Screen(params OptionEntry[] rows)
        {
            // The rows replace OptionsManager's entry list before the start scene wakes.
            GameSDKTests.Start(() => SceneBuilder.SetField(UnityEngine.Object.FindObjectsOfType<OptionsManager>(true)[0], "optionsEntries", rows.ToList()));
            var screen = new GameObject("OptionsScreen");
            screen.SetActive(false);
            var list = SceneBuilder.Child(screen, "List");
            // Rows are cloned under the List child, where the tests count and find them.
            var creator = SceneBuilder.Add<OptionsViewCreator>(screen, ("instantiationParent", list.transform));
            var visibility = SceneBuilder.Add<ApplyOptionsButtonVisibility>(SceneBuilder.Child(screen, "ApplyVisibility"));
            // Apply sits under the visibility object, whose IsVisible the tests read; Cancel is a
            // plain sibling.
            SceneBuilder.Child(visibility.gameObject, "Apply").AddComponent<Button>().gameObject.AddComponent<ApplyOptionsButton>();
            SceneBuilder.Child(screen, "Cancel").AddComponent<Button>().gameObject.AddComponent<CancelOptionsButton>();
            screen.SetActive(true);
            Frames(3);
            return creator;
        }

        [Fact]
        public void TheOptionsScreenBuildsItsRowsAndAppliesOrCancelsTheirChanges()
        {
            // A heading row has no entry and no Selectable: the chain passes over it.
            var heading = new OptionEntry { optionPrefab = SceneBuilder.Child(prefabs, "Heading"), available = { PlatformHelper.Platform.Linux } };
            var creator = Screen(Row<AAOptionEntry>(typeof(TMPro.TMP_Dropdown)), heading, Row<SliderOptionEntry>(typeof(Slider), "MusicVolume"),
                Row<ToggleOptionEntry>(typeof(Toggle), "ShowNotifications"), Row<SliderOptionEntry>(typeof(Slider), "SFXVolume", PlatformHelper.Platform.PS4));
            var rows = creator.transform.Find("List");
            Assert.Equal(4, rows.childCount);
            var apply = creator.GetComponentInChildren<ApplyOptionsButtonVisibility>();
            var (dropdown, slider, toggle) = (Built<TMPro.TMP_Dropdown>(creator), Built<Slider>(creator), Built<Toggle>(creator));
            // The heading between them has no Selectable, so navigation leads from the dropdown
            // straight to the slider.
            Assert.Same(slider, dropdown.navigation.selectOnDown);
            Assert.Equal(1, dropdown.value);   // 2xMSAA
            Assert.False(apply.IsVisible);

            slider.value = 0.4f;
            // The slider's value reaches the manager at once, before any Apply.
            Assert.Equal(0.4f, OptionsManager.instance.MusicVolume);
            toggle.isOn = false;
            dropdown.value = 3;
            Frames(1);
            Assert.True(apply.IsVisible);
            creator.transform.Find("ApplyVisibility/Apply").GetComponent<Button>().onClick.Invoke();
            Frames(1);
            Assert.False(OptionsManager.instance.ShowNotifications);
            // Dropdown index 3 is applied as a sample count of 8.
            Assert.Equal(8, QualitySettings.antiAliasing);
            Assert.False(apply.IsVisible);

            toggle.isOn = true;
            dropdown.value = 0;
            Frames(1);
            Assert.True(apply.IsVisible);
            creator.transform.Find("Cancel").GetComponent<Button>().onClick.Invoke();
            Frames(1);
            // Cancel applies nothing; shown again, the rows hold the stored values.
            Assert.Equal((false, 8), (OptionsManager.instance.ShowNotifications, QualitySettings.antiAliasing));
            // Reactivating the screen reloads its rows, so no change is pending and Apply is
            // hidden.
            creator.gameObject.SetActive(false);
            creator.gameObject.SetActive(true);
            Frames(1);
            Assert.False(apply.IsVisible);
        }

        [Fact]
        public void PresetsSetSampleCountFrameRateAndShadows()
        {
            GameSDKTests.Start();
            // With a URP asset at index 0, the sample count goes to the pipeline asset instead of
            // QualitySettings.
            var urp = ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset>();
            AAOptionsManager.instance.SetQualityToPreset("8xMSAA");
            Assert.Equal(8, QualitySettings.antiAliasing);
            QualitySettings.SetRenderPipelineAssetAt(0, urp);
            AAOptionsManager.instance.SetQualityToPreset("Off");
            Assert.Equal(1, urp.msaaSampleCount);   // URP has no "off": 0 samples become 1

            // 30 is the frame rate expected after a fresh start.
            Assert.Equal(30, Config_Essentials.highFPSEval());
            FPSOptionsManager.instance.SetFPSToPreset("Unlimited");
            Assert.Equal(999, Config_Essentials.highFPSEval());
            FPSOptionsManager.instance.SetFPSToPreset("Display");
            // With the Display preset the frame rate follows the current refresh rate, so 144 Hz
            // gives 144.
            UnityEngine.Screen.currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 144 };
            Assert.Equal(144, Config_Essentials.highFPSEval());

            ShadowOptionsManager.instance.SetQualityToPreset("Low");
            Assert.Equal((ShadowQuality.HardOnly, ShadowResolution.Low, ShadowProjection.StableFit), (QualitySettings.shadows, QualitySettings.shadowResolution, QualitySettings.shadowProjection));
            var profile = UnityEngine.Object.FindObjectOfType<OptionsProfile>();
            Assert.Equal(("Off", "Display", "Low"), (profile.AAPreset, profile.FpsPreset, profile.ShadowPreset));

            // A stored preset name that no preset has any more takes the fallback.
            profile.FpsPreset = "45FPS";
            // Saved and reloaded, the unknown "45FPS" name gives 30, the same rate as a fresh
            // start.
            ProfilesHandler.instance.SaveProfile();
            EngineHost.Reset(DataPath);
            GameSDKTests.Start();
            Assert.Equal(30, Config_Essentials.highFPSEval());
        }

        [Fact]
        public void ResolutionWindowModeAndLanguageRowsApplyToScreenAndLocalizer()
        {
            var creator = Screen(Row<ResolutionOptionEntry>(typeof(TMPro.TMP_Dropdown)), Row<ScreenModeOptionEntry>(typeof(TMPro.TMP_Dropdown)), Row<LanguageOptionEntry>(typeof(TMPro.TMP_Dropdown)));
            var manager = ResolutionManager.instance;
            // At least 1024x768, aspect 4:3 to 2.389, refresh rate zeroed outside exclusive full screen, largest first.
            Assert.Equal(new[] { "1920 x 1080 @ 0Hz", "1600 x 900 @ 0Hz", "1366 x 768 @ 0Hz", "1024 x 768 @ 0Hz" }, manager.SupportedResolutions.Select(r => r.ToString()));
            var changes = 0;
            manager.ResolutionChanged += () => changes++;
            var dropdowns = creator.GetComponentsInChildren<TMPro.TMP_Dropdown>();
            // The caption shows the current 1920 x 1080 without the refresh rate.
            Assert.Equal("1920 x 1080", dropdowns[0].captionText);

            // Index 1 in the largest-first list is 1600 x 900; it takes effect on Apply and fires
            // ResolutionChanged once.
            dropdowns[0].value = 1;
            Frames(1);
            creator.transform.Find("ApplyVisibility/Apply").GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.Equal((1600, 900), (UnityEngine.Screen.width, UnityEngine.Screen.height));
            Assert.Equal(1, changes);
            // Index 2 of the screen mode dropdown is expected to be Windowed; changing the mode
            // also fires ResolutionChanged.
            dropdowns[1].value = 2;
            Frames(1);
            creator.transform.Find("ApplyVisibility/Apply").GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.Equal(FullScreenMode.Windowed, UnityEngine.Screen.fullScreenMode);
            Assert.Equal(2, changes);

            // The option is found by its displayed text, so the index does not depend on the list
            // order; the localizer switches at once, without Apply.
            dropdowns[2].value = dropdowns[2].options.FindIndex(o => o.text.StartsWith("Deutsch"));
            Assert.Equal(Localizer.LanguageId.German, UnityEngine.Object.FindObjectOfType<ConfigurableLocalizer>().CurrentLanguage);
        }
    }
}
