/*
 * Exercises the ZALVETIA Essentials components inside an EngineTest scene. Each test builds
 * objects through Make, MakeWith and SceneBuilder, then advances time with Frames so
 * initialization and per-frame updates run. It then drives bindings, buttons, toggles or static
 * services and asserts on what results, such as the active flag of a panel's child, interactable
 * flags, texts, logs and recorded URLs. The small classes at the top give generic or overridable
 * library types a concrete component the tests can add, or record what they see on destruction.
 * Several tests read or change static state such as ChangeHistory,
 * FrameRateController.HighFPSRequests, PreventSleeping.duration and Application flags.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.Font;
using ZALVETIA.Essentials.Settings;
using ZALVETIA.Essentials.States;
using ZALVETIA.Undo;
using CheatGui = ZALVETIA.Essentials.CheatGui.CheatGui;
using ComponentDestroyer = ZALVETIA.Essentials.ComponentDestroyer.ComponentDestroyer;
using ShadowPrefab = ZALVETIA.Essentials.ShadowPrefab.ShadowPrefab;

namespace Game.Tests
{
    /// <summary>
    /// Lets a test set the count that ListCountGreaterThresholdVisibility compares, then announce
    /// it with SetChanged; with threshold 1, a count of 2 shows the panel.
    /// </summary>
    public class TestListCreator : InitializationBehaviour, IListCreator
    {
        public int InstanceCount { get; set; }
    }

    /// <summary>
    /// Closes the generic match visibility over int so it can be added as a component that reads
    /// both SourceName and Source2Name.
    /// </summary>
    public class IntMatchVisibility : BindingMatchVisibility<int>
    {
    }

    public class FlagCanvasGroupInteractability : CanvasGroupInteractability<IBinding<bool>>
    {
        /// <summary>
        /// Copies the bound bool straight into the CanvasGroup each time the source changes, so the
        /// group stays non-interactable until the flag is set.
        /// </summary>
        protected override void OnServiceChanged() => SetInteractable(Source.Data);
    }

    public class ValueLegacyText : UITextLegacy<ValueService>
    {
        /// <summary>
        /// Gives the legacy Text a string built from the service's current Value, so it reads
        /// "value 0" at first and "value 4" after the test changes Value and calls SetChanged.
        /// </summary>
        protected override string GetText(ValueService service) => "value " + service.Value;
    }

    [RequireComponent(typeof(Rigidbody))]
    public class NeedsBody : MonoBehaviour
    {
        /// <summary>
        /// Filled in only when this component is destroyed, so the destroyer test can check the
        /// order afterwards.
        /// </summary>
        public bool BodyAtDestroy;

        /// <summary>
        /// True only if the Rigidbody this component requires still existed when this one went,
        /// which shows that the destroyer removed the user before its requirement.
        /// </summary>
        private void OnDestroy() => BodyAtDestroy = GetComponent<Rigidbody>() != null;
    }

    /// <summary>
    /// Adding this pulls in NeedsBody, which pulls in Rigidbody, so the result is a two-level chain
    /// of requirements.
    /// </summary>
    [RequireComponent(typeof(NeedsBody))]
    public class NeedsNeedsBody : MonoBehaviour
    {
    }

    public class EssentialsTests : EngineTest
    {
        /// <summary>
        /// Declares a callback order of -5, so the state manager calls it before handlers without
        /// an order.
        /// </summary>
        private class OrderedListener : ILayerStateCallbackOrder
        {
            public List<string> Log;
            public int LayerStateCallbackOrder => -5;
            public void OnChanged(LayerStateTransition transition) => Log.Add("ordered " + transition.StateTo);
        }

        /// <summary>
        /// An undo command that writes Value into the shared list's first slot and returns its own
        /// inverse. With Values {0} and Value 5, Perform leaves {5} and returns a command holding
        /// 0; performing that command restores {0} and returns one holding 5 again.
        /// </summary>
        private class SetCommand : ZALVETIA.Undo.IChangeHistoryCommand
        {
            public List<int> Values;
            public int Value;
            public int GroupIndex { get; set; }

            public IChangeHistoryCommand Perform()
            {
                // The old value is captured before the next line overwrites it, otherwise the
                // inverse would hold the new value and undo would do nothing.
                var inverse = new SetCommand { Values = Values, Value = Values[0] };
                Values[0] = Value;
                return inverse;
            }
        }

        /// <summary>
        /// A visibility on an object with one child, the content it shows or hides.
        /// </summary>
        private static GameObject Panel<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            // The object stays inactive while its child and component are added, so the
            // component's fields are already set when it first wakes on activation.
            var go = new GameObject(name);
            go.SetActive(false);
            // The content child is created first because Shown reads child 0, and the visibility
            // has something to toggle from its first activation.
            SceneBuilder.Child(go, name + " content");
            SceneBuilder.Add<T>(go, fields);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Reads the content child's own active flag rather than the panel's, because the
        /// visibility leaves the panel active and switches only its content.
        /// </summary>
        private static bool Shown(GameObject panel) => panel.transform.GetChild(0).gameObject.activeSelf;

        private static string TextOf(Component component) => component.GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Builds two layers: Menu starts at Main and may be Main or Options, and Popup starts with
        /// no state and may be Open. The empty start explains the "Popup:&gt;Open" entry in the log
        /// below.
        /// </summary>
        private static StateManager MakeStates() => Make<StateManager>("states", null, ("layerDefinitions", Program.LayerDefinitions(
            ("Menu", "Main", new[] { "Main", "Options" }), ("Popup", "", new[] { "Open" }))));

        [Fact]
        public void StateButtonsSetAndGoBackAndStateVisibilityFollowsItsExpression()
        {
            var states = MakeStates();
            // Pushing the current state lets the back button return to Main, and
            // disabledWhenStateSet turns this button off while Options is set.
            var toOptions = MakeWith<StateButton>("toOptions", typeof(Button), ("layer", "Menu"), ("state", "Options"),
                ("pushCurrentStateToStack", true), ("disabledWhenStateSet", true));
            var back = MakeWith<StateButton>("back", typeof(Button), ("layer", "Menu"), ("setFromStack", true));
            // Like toOptions, but also disabled while Popup is Open, so it goes off in two
            // separate situations.
            var extra = MakeWith<StateButton_AdditionalDisabledStates>("extra", typeof(Button), ("layer", "Menu"), ("state", "Options"),
                ("disabledWhenStateSet", true), ("disabledWhenInStates", new List<LayerState> { new LayerState("Popup", "Open") }));
            // The content is shown only while Menu is Main and Popup is not Open.
            var mainMenu = Panel<StateVisibility>("mainMenu", ("visibilityCondition", "Menu:Main & !Popup:Open"));
            var log = new List<string>();
            // Each entry reads layer:from>to and adds " back" for stack returns, for example
            // "Menu:Options>Main back".
            states.LayerStateChanged += t => log.Add(t.Layer + ":" + t.StateFrom + ">" + t.StateTo + (t.TransitionedFromStack ? " back" : ""));
            states.LayerStateChanged += new OrderedListener { Log = log }.OnChanged;
            // A handler that unsubscribes itself while the change is told.
            var onceCount = 0;
            StateManager.OnLayerStateChanged once = null;
            once = t => { onceCount++; states.LayerStateChanged -= once; };
            states.LayerStateChanged += once;
            // Gives the components a few frames to find the state manager and apply the starting
            // states before the first check.
            Frames(3);
            Assert.True(Shown(mainMenu));

            toOptions.GetComponent<Button>().onClick.Invoke();
            Assert.True(states.IsSet("Menu", "Options"));
            // The previous state is recorded when the button moves Menu from Main to Options.
            Assert.Equal("Main", states.GetPreviousState("Menu"));
            Frames(1);
            Assert.False(Shown(mainMenu));
            Assert.False(toOptions.GetComponent<Button>().interactable);
            Assert.False(extra.GetComponent<Button>().interactable);

            back.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Main", states.GetState("Menu"));
            Frames(1);
            Assert.True(Shown(mainMenu));
            Assert.True(toOptions.GetComponent<Button>().interactable);
            Assert.True(extra.GetComponent<Button>().interactable);

            states.Set("Popup", "Open");
            Frames(1);
            Assert.False(Shown(mainMenu));
            Assert.False(extra.GetComponent<Button>().interactable);
            // Three changes were announced, yet the handler ran once, because removing itself
            // during the first call took effect for later changes.
            Assert.Equal(1, onceCount);
            // The ordered listener (-5) runs before the plain one (-1).
            Assert.Equal(new[] { "ordered Options", "Menu:Main>Options", "ordered Main", "Menu:Options>Main back", "ordered Open", "Popup:>Open" }, log);
            // Levels is not one of Menu's states, so the query returns false and reports an error
            // through its out argument.
            Assert.False(states.IsSet("Menu", "Levels", out var wasError));
            Assert.True(wasError);
        }

        [Fact]
        public void BindingVisibilitiesFollowTheirSources()
        {
            // debugBuild true is what lets IsDebugBuildVisibility show its content.
            Make<Config_Essentials>("config", null, ("debugBuild", true));
            var flag = Make<RootBinding<bool>>("flag");
            var number = Make<RootBinding<int>>("number");
            var other = Make<RootBinding<int>>("other");
            var list = Make<TestListCreator>("list");
            Make<TestSystem>("system");
            var byBool = Panel<BoolBindingVisibility>("byBool", ("SourceName", "flag"));
            var bound = Panel<BindingBoundVisibility>("bound", ("SourceName", "number"));
            // A Range selector from 2 to 4: the value 3 set later shows the content, and 5 hides
            // it again.
            var byInt = Panel<IntBindingVisibility>("byInt", ("SourceName", "number"), ("visibleOn", new List<IntBindingVisibility.IntSelector> {
                SceneBuilder.New<IntBindingVisibility.IntSelector>(("selector", IntBindingVisibility.IntSelector.SelectorEnum.Range), ("value1", 2), ("value2", 4)) }));
            var match = Panel<IntMatchVisibility>("match", ("SourceName", "number"), ("Source2Name", "other"));
            var count = Panel<ListCountGreaterThresholdVisibility>("count", ("SourceName", "list"), ("threshold", 1));
            var always = Panel<OnEnableVisibility>("always");
            // Shown from the start because the scene reports Linux as its platform, as the
            // platform test also asserts.
            var platform = Panel<TargetPlatformVisibility>("platform", ("visibleOn", new List<PlatformHelper.Platform> { PlatformHelper.Platform.Linux }));
            var debug = Panel<IsDebugBuildVisibility>("debug");
            var system = Panel<SingletonSystemStateVisibility>("system state", ("SourceName", "system"), ("visibleOn", new List<SystemState> { SystemState.Initialized }));
            Frames(3);
            // Before any source changes, the five panels that follow bindings or the list are
            // hidden, and the four based on enablement, platform, debug build and system state are
            // shown.
            Assert.Equal(new[] { false, false, false, false, false, true, true, true, true },
                new[] { byBool, bound, byInt, match, count, always, platform, debug, system }.Select(Shown));

            flag.SetImmediate(true);
            number.SetImmediate(3);
            list.InstanceCount = 2;
            // Changing InstanceCount alone is not seen; SetChanged is what tells the list's
            // listeners.
            list.SetChanged();
            Frames(1);
            Assert.True(Shown(byBool) && Shown(bound) && Shown(byInt) && Shown(count));
            Assert.False(Shown(match));
            other.SetImmediate(3);
            number.SetImmediate(5);
            Frames(1);
            Assert.False(Shown(byInt) || Shown(match));
        }

        [Fact]
        public void VisibilityWaitsForSyncsAndPlaysEmergeAndVanishAnimations()
        {
            var flag = Make<RootBinding<bool>>("flag");
            // Three helpers the panel uses: an Animator-based emerge, a Timeline vanish lasting
            // 0.5 seconds, and a delayer that holds emerging back by 0.2 seconds.
            var emerge = MakeWith<EmergeVisibilityAnimator>("emerge", typeof(Animator), ("controller", new RuntimeAnimatorController()));
            var vanish = MakeWith<VisibilityAnimator_Timeline>("vanish", typeof(PlayableDirector), ("playableAsset", new PlayableAsset { duration = 0.5 }));
            var delayer = Make<VisibilityDelayer>("delayer", null, ("delay", 0.2f));
            var panel = Panel<BoolBindingVisibility>("panel", ("SourceName", "flag"), ("emergeAnimation", emerge), ("vanishAnimation", vanish),
                ("servicesToWaitForBeforeEmerging", new List<Visibility.SyncIniResetSruct> { new Visibility.SyncIniResetSruct { behaviour = delayer, resetAndStart = true } }));
            // Lets the hidden starting state settle fully before the flag changes.
            Frames(40);

            flag.SetImmediate(true);
            // After 5 frames the delayer is still running, so the content stays hidden even though
            // the flag is true.
            Frames(5);
            Assert.False(Shown(panel));
            Frames(12);
            Assert.True(Shown(panel));
            Assert.Contains("emerge", emerge.GetComponent<Animator>().SetTriggers);
            Assert.True(emerge.Playing);
            // The emerge animation holds one high frame-rate request while it plays and releases
            // it when told that the animation finished.
            Assert.Equal(1, FrameRateController.HighFPSRequests);
            emerge.EmergeAnimationFinished();
            Assert.False(emerge.Playing);
            Assert.Equal(0, FrameRateController.HighFPSRequests);

            flag.SetImmediate(false);
            Frames(10);
            // While the timeline plays, the content stays visible. It is hidden only after the
            // 0.5-second vanish has run out.
            Assert.True(Shown(panel) && vanish.Playing);
            Frames(30);
            Assert.False(Shown(panel) || vanish.Playing);
        }

        [Fact]
        public void InteractabilityHandlerKeepsOneVotePerRequesterAndCanvasGroupsFollowTheirSource()
        {
            var handler = MakeWith<InteractabilityHandler>("button", typeof(Button));
            var first = Make<CoroutineHost>("first");
            var second = Make<CoroutineHost>("second");
            // Votes are kept per requester. first voting false twice still counts once, so after
            // first turns true, second's false keeps the button off. The button comes back only
            // when second also votes true.
            handler.SetInteractable(first, false);
            handler.SetInteractable(second, false);
            handler.SetInteractable(first, false);
            handler.SetInteractable(first, true);
            Assert.False(handler.GetComponent<Button>().interactable);
            handler.SetInteractable(second, true);
            Assert.True(handler.GetComponent<Button>().interactable);

            var flag = Make<RootBinding<bool>>("flag");
            var group = Make<FlagCanvasGroupInteractability>("group", null, ("SourceName", "flag"));
            // The group reads the unset flag as false, so it starts non-interactable.
            Frames(2);
            Assert.False(group.GetComponent<CanvasGroup>().interactable);
            flag.SetImmediate(true);
            Frames(1);
            Assert.True(group.GetComponent<CanvasGroup>().interactable);
        }

        [Fact]
        public void TextsFollowTheirServices()
        {
            // The version text joins "v" with the version, then adds a red DEBUG marker because
            // debugBuild is true.
            Make<Config_Essentials>("config", null, ("applicationVersion", "2.3"), ("debugBuild", true));
            LocalizationTests.MakeLocalizer();
            var version = MakeWith<ApplicationVersionText>("version", typeof(TextMeshProUGUI));
            var number = Make<RootBinding<int>>("number");
            var score = new GameObject("score");
            // The score object is built inactive so the animator exists and can be handed to the
            // binding text as its textUpdater before either component runs.
            score.SetActive(false);
            score.AddComponent<TextMeshProUGUI>();
            // Counts toward a new number over 0.5 seconds and formats it through the LC_SCORE key,
            // which gives text starting "Score: ".
            var counter = SceneBuilder.Add<UITextUpdaterIntAnimator>(score, ("duration", 0.5f), ("wildcardLokaKey", "LC_SCORE"));
            SceneBuilder.Add<IntBindingValueText>(score, ("SourceName", "number"), ("textUpdater", counter));
            score.SetActive(true);
            // Reads the IsBound property of the number binding through reflection and formats it
            // with the pattern. It shows False until a value is set.
            var property = MakeWith<ComponentPropertyText>("property", typeof(TextMeshProUGUI), ("unityObj", number), ("propertyName", "IsBound"), ("pattern", "bound: {0}"));
            var service = Make<ValueService>("service");
            var legacy = MakeWith<ValueLegacyText>("legacy", typeof(Text), ("serviceName", "service"));
            var sprite = Make<RootBinding<Sprite>>("sprite");
            // While no sprite is bound, the image is disabled and tinted transparent; once a
            // sprite arrives, it is enabled with a white colour.
            var image = MakeWith<SpriteToUIImageBinder>("image", typeof(Image), ("spriteBindingName", "sprite"), ("notBoundColor", new Color(0, 0, 0, 0)));
            var texture = Make<RootBinding<RenderTexture>>("texture");
            var raw = MakeWith<RenderTextureToRawImageBinder>("raw", typeof(RawImage), ("renderTextureBindingName", "texture"));
            Frames(3);
            Assert.Equal("v2.3<color=#ff0000> (DEBUG)</color>", TextOf(version));
            Assert.Equal("bound: False", TextOf(property));
            Assert.Equal("value 0", legacy.GetComponent<Text>().text);
            Assert.False(image.GetComponent<Image>().enabled || raw.GetComponent<RawImage>().enabled);

            number.SetImmediate(10);
            service.Value = 4;
            service.SetChanged();
            var newSprite = new Sprite();
            sprite.SetImmediate(newSprite);
            texture.SetImmediate(new RenderTexture(4, 4, 24));
            Frames(15);
            // Strips the "Score: " prefix and parses the rest to see where the count is partway
            // through its animation.
            var shown = int.Parse(TextOf(score.transform).Substring("Score: ".Length));
            // Partway through counting from 0 to 10, the shown value lies strictly between the two
            // ends.
            Assert.InRange(shown, 1, 9);
            Assert.Equal(1, FrameRateController.HighFPSRequests);
            Frames(30);
            Assert.Equal("Score: 10", TextOf(score.transform));
            Assert.Equal(0, FrameRateController.HighFPSRequests);
            Assert.Equal("bound: True", TextOf(property));
            Assert.Equal("value 4", legacy.GetComponent<Text>().text);
            Assert.Same(newSprite, image.GetComponent<Image>().sprite);
            Assert.Equal(Color.white, image.GetComponent<Image>().color);
            Assert.True(image.GetComponent<Image>().enabled && raw.GetComponent<RawImage>().enabled);
        }

        [Fact]
        public void UndoAndRedoButtonsWorkTheHistoryAndFollowWhatItCanDo()
        {
            // ChangeHistory is static, so it is cleared to keep commands from other tests out of
            // this one.
            ChangeHistory.ClearHistory();
            Make<EventSystem>("events");
            var undo = MakeWith<UndoButton>("undo", typeof(Button));
            SceneBuilder.Add<UndoRedoInteractable>(undo.gameObject, ("undoRedo", UndoRedoInteractable.UndoRedo.undo));
            // The redo button is a Toggle: only switching it on counts as a click.
            var redo = MakeWith<RedoButton>("redo", typeof(Toggle));
            SceneBuilder.Add<UndoRedoInteractable>(redo.gameObject, ("undoRedo", UndoRedoInteractable.UndoRedo.redo));
            var undoButton = undo.GetComponent<Button>();
            var redoToggle = redo.GetComponent<Toggle>();
            Frames(3);
            // With an empty history, neither undo nor redo is possible, so both controls are off.
            Assert.False(undoButton.interactable || redoToggle.interactable);

            var values = new List<int> { 0 };
            // Performs the command through the history, which leaves 5 in the list and records an
            // undo step.
            ChangeHistory.PerformCommand(new SetCommand { Values = values, Value = 5 }, true);
            Assert.True(undoButton.interactable);
            undoButton.onClick.Invoke();
            Assert.Equal(0, values[0]);
            Assert.False(undoButton.interactable);
            Assert.True(redoToggle.interactable);
            redoToggle.isOn = true;
            Assert.Equal(5, values[0]);
            Assert.True(undoButton.interactable);
            // Turning the toggle off is not a click, so nothing is redone and the value stays 5.
            redoToggle.isOn = false;
            Assert.Equal(5, values[0]);
        }

        [Fact]
        public void CheatGuiListsAttributedMembersAndItsButtonsInvokeThem()
        {
            Make<Config_Essentials>("config", null, ("debugBuild", true));
            var localizer = LocalizationTests.MakeLocalizer();
            Make<LanguageSelector>("selector");
            var fps = Make<DisplayFPS>("fps");
            Make<SystemInfoInCheatGUI>("system info");
            Make<CheatGui>("cheats");
            Frames(3);
            // GUI.Drawn holds the controls drawn in the last GUI pass, each turned into text such
            // as Button "German".
            var drawn = GUI.Drawn.Select(c => c.ToString()).ToList();
            Assert.Contains("Label \"DisplayFPS (fps)\"", drawn);
            Assert.Contains("Label \"maxFPS: -1\"", drawn);
            Assert.Contains("Button \"ToggleVisibility\"", drawn);
            Assert.Contains("Toggle \"Smoothed deltatime\"", drawn);
            Assert.Contains("Button \"German\"", drawn);
            Assert.Contains(drawn, d => d.StartsWith("Label \"MemoryInfoText: RAM: "));
            // DisplayFPS starts disabled; its ToggleVisibility button in the cheat window is what
            // turns it on.
            Assert.False(fps.enabled);

            GUI.Press("ToggleVisibility");
            GUI.Press("German");
            Frames(15);
            Assert.True(fps.isVisible && fps.enabled);
            Assert.Contains("Label \"60.00 FPS\"", string.Join("|", GUI.Drawn.Select(c => c.ToString())));
            // After the display has run for some frames, maxFPS holds 60 instead of the -1 drawn
            // at first.
            Assert.Equal(60f, fps.maxFPS, 2);
            // The window's language buttons switch without saving the choice.
            Assert.Equal(Localizer.LanguageId.German, localizer.CurrentLanguage);
            Assert.Equal(Localizer.LanguageId.None, LanguageSelector.SelectedLanguage);
        }

        [Fact]
        public void StoreLinksOpenTheStoreAndTouchesKeepTheScreenAwake()
        {
            // Store IDs are trimmed, so " 9ABC " becomes 9ABC. The Mac ID is blank, so opening the
            // Mac store adds no URL, and only two are recorded.
            var link = Make<AppStoreLink>("store", null, ("platform", AppStoreLink.Platform.UWP), ("Uwp_AppId", " 9ABC "), ("Mac_AppId", " "));
            // The static calls use the platform set on the link, here UWP, for both the product
            // page and the review page.
            AppStoreLink.OpenStore();
            AppStoreLink.ReviewApp();
            link.OpenStore(AppStoreLink.Platform.Mac);
            Assert.Equal(new[] { "ms-windows-store://pdp/?productid=9ABC", "ms-windows-store://review/?ProductId=9ABC" }, Application.OpenedURLs);

            // duration is static. It is set to one second here and set back to 0 at the end of the
            // test.
            PreventSleeping.duration = 1f;
            Make<PreventSleeping>("awake");
            // A touch switches the sleep timeout to NeverSleep.
            Input.touchCount = 1;
            Frames(3);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Input.touchCount = 0;
            // 45 frames after the last touch, the screen is still kept awake. By 75 frames, the
            // duration has run out and the timeout returns to the system setting.
            Frames(45);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Frames(30);
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
            PreventSleeping.duration = 0;
        }

        [Fact]
        public void PlatformQuestionsAndSavedSettings()
        {
            Assert.Equal(PlatformHelper.Platform.Linux, PlatformHelper.GetPlatform());
            // Both ARM and other WSA player values map to the single WSA platform.
            Assert.Equal(PlatformHelper.Platform.WSA, PlatformHelper.GetPlatform(RuntimePlatform.WSAPlayerARM));
            Assert.True(PlatformHelper.IsPlatformWithMouse() && !PlatformHelper.IsMobilePlatform());
            Application.platform = RuntimePlatform.Android;
            Assert.True(PlatformHelper.IsMobilePlatform() && !PlatformHelper.IsPlatformWithMouse());
            Assert.Equal(PlatformHelper.Platform.Editor, PlatformHelper.GetPlatform(RuntimePlatform.LinuxEditor));
            // A RuntimePlatform value with no mapping throws instead of falling back to a default.
            Assert.Throws<System.NotImplementedException>(() => PlatformHelper.GetPlatform((RuntimePlatform)99));

            // The saved values go to PlayerPrefs; the final check shows the false bool stored as
            // the int 0.
            new SavedBool("music").Set(false);
            new SavedString("name").Set("Ada");
            Assert.False(new SavedBool("music").Get(true));
            // A key that was never set returns the default passed to Get.
            Assert.True(new SavedBool("sound").Get(true));
            Assert.Equal("Ada", new SavedString("name").Get("player"));
            // In the editor nothing is read, so a Get before any Set gives the default.
            Application.isEditor = true;
            Assert.True(new SavedBool("music").Get(true));
            Assert.Equal("player", new SavedString("name").Get("player"));
            Application.isEditor = false;
            // Leaving editor mode shows the earlier Set really did write to PlayerPrefs.
            Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        }

        [Fact]
        public void ShadowPrefabComponentDestroyerAndUniqueNames()
        {
            var prefab = new GameObject("prefab");
            SceneBuilder.Child(prefab, "inside");
            var ui = new GameObject("ui");
            // The slot is a child of ui that names the prefab to copy in its place.
            Make<ShadowPrefab>("slot", ui.transform, ("prefab", prefab));
            Frames(2);
            var slot = ui.transform.GetChild(0).gameObject;
            // The slot is replaced rather than filled: ui still has one child, the copy keeps the
            // slot's name, and the prefab's inside child comes along.
            Assert.Equal(1, ui.transform.childCount);
            Assert.Equal("slot", slot.name);
            Assert.Equal("inside", slot.transform.GetChild(0).name);

            var body = new GameObject("body");
            var components = new List<Component> { body.AddComponent<NeedsBody>(), body.AddComponent<Joint>() };
            // The Rigidbody is put first, ahead of NeedsBody and Joint, which both depend on it.
            // The destroyer must remove those two before the Rigidbody.
            components.Insert(0, body.GetComponent<Rigidbody>());
            Assert.True(ComponentDestroyer.Destroy(components));
            // On success, the destroyer empties the list it was given.
            Assert.Empty(components);
            Assert.Null(body.GetComponent<Rigidbody>());
            // A required type listed after its user still has its own requirement destroyed after it.
            var chain = new GameObject("chain").AddComponent<NeedsNeedsBody>();
            var needsBody = chain.GetComponent<NeedsBody>();
            Assert.True(ComponentDestroyer.Destroy(new List<Component> { chain, needsBody, chain.GetComponent<Rigidbody>() }));
            Assert.True(needsBody.BodyAtDestroy);

            var first = Make<UniqueGameObjectByName>("Audio");
            var second = Make<UniqueGameObjectByName>("Audio");
            Assert.True(first != null);
            // The second object with the same name is destroyed, and Unity's overloaded equality
            // makes a destroyed object compare equal to null.
            Assert.True(second == null);
        }

        [Fact]
        public void FontsAreSetAtRunTimeFromTheRegistry()
        {
            var sans = new TMP_FontAsset { name = "Sans" };
            var serif = new TMP_FontAsset { name = "Serif" };
            Make<FontAssetRegistry>("fonts", null, ("fontAssets", new List<TMP_FontAsset> { sans, serif }));
            var title = MakeWith<RuntimeFontAssetSetter>("title", typeof(TextMeshProUGUI), ("fontAssetName", "Serif"));
            // Mono is not in the registry, so this setter falls back to the first registered font,
            // Sans, as the next assert shows.
            var other = MakeWith<RuntimeFontAssetSetter>("other", typeof(TextMeshProUGUI), ("fontAssetName", "Mono"));
            Frames(2);
            Assert.Same(serif, title.GetComponent<TextMeshProUGUI>().font);
            Assert.Same(sans, other.GetComponent<TextMeshProUGUI>().font);
        }
    }
}
