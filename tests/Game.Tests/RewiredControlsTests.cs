/*
 * Drives the Rewired menu controls on one player with a fixed list of actions and a single "Menu"
 * map, set up through ReInput. Each test builds its scene with Scene, adds controls with Control,
 * and feeds input with Press or ReInput.SetInput between frames. RewiredControllerMapHandler
 * decides which maps and actions are live, InputFocusStack objects decide which screen holds
 * focus, and the navigator moves the selection between controls. Controls read input during
 * frames, so each input change is followed by stepped frames before anything is asserted.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZALVETIA.GameSDK.PlayerInput.Rewired;
using static Example.SceneBuilder;

namespace Game.Tests
{
    /// <summary>
    /// The controls of 012 on a Rewired "Menu" map: button, confirmation pattern, slider, dropdown,
    /// navigation and the controller maps.
    /// </summary>
    public class RewiredControlsTests : EngineTest
    {
        /// <summary>
        /// The action names passed to ReInput.Initialize; controls, Press and the map handler refer
        /// to actions only by these names.
        /// </summary>
        private static readonly string[] Actions = { "Submit", "Cancel", "Up", "Down", "Left", "Right", "Horizontal", "Vertical" };
        /// <summary>
        /// Combined flags: the control listens for its own action and can also be selected by the
        /// navigator.
        /// </summary>
        private const RewiredSelectable.HandlingEnum Both = RewiredSelectable.HandlingEnum.ListenOnAction | RewiredSelectable.HandlingEnum.Navigateable;

        /// <summary>
        /// The focus stack named Screen that Scene creates; Control parents each new control under
        /// it.
        /// </summary>
        private InputFocusStack screen;

        /// <summary>
        /// Rewired with one "Menu" map, the map handler, a controller pointer, an event system and
        /// the "Screen" focus stack.
        /// </summary>
        private void Scene(bool navigator = false)
        {
            // ReInput is set up first, so the handler, the pointer manager and the controls
            // created after it find the player and its maps.
            ReInput.Initialize(1, Actions, "Menu");
            Make<PointerTypeManager>("PointerTypeManager", null, ("lastPointerType", PointerTypeManager.PointerType.CONTROLLER));
            Make<RewiredControllerMapHandler>("RewiredControllerMapHandler");
            Make<EventSystem>("EventSystem");
            screen = Make<InputFocusStack>("Screen", null, ("focuserName", "Screen"));
            // The navigator setup adds a camera tagged MainCamera and puts the root selection
            // binding and the navigator under the Screen stack.
            if (!navigator)
                return;
            var camera = Make<Camera>("Camera");
            camera.tag = "MainCamera";
            Make<RewiredSelectableRootBinding>("SelectedRewiredSelectable", screen.transform);
            Make<RewiredSelectablesNavigator_Generic>("Navigator", screen.transform);
        }

        /// <summary>
        /// Builds the object inactive, adds the Unity selectable, an EventTrigger and a 100x40
        /// RectTransform, then the Rewired control with its fields, so everything is in place when
        /// activation starts it; the control sits under the Screen stack at the given position.
        /// </summary>
        private T Control<T, TSelectable>(string name, Vector3 position, params (string, object)[] fields) where T : RewiredSelectable where TSelectable : Selectable
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(screen.transform, false);
            go.transform.position = position;
            go.AddComponent<TSelectable>();
            go.AddComponent<EventTrigger>();
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 40);
            var control = Add<T>(go, fields);
            go.SetActive(true);
            return control;
        }

        /// <summary>
        /// One frame with the input held, then one with it released, so each call gives a single
        /// press followed by a release.
        /// </summary>
        private static void Press(string action)
        {
            ReInput.SetInput(action, 1f);
            Frames(1);
            ReInput.SetInput(action, 0f);
            Frames(1);
        }

        [Fact]
        public void ButtonClicksOnItsActionWhileActiveAndInteractable()
        {
            Scene();
            var button = Control<RewiredButton, Button>("OK", Vector3.zero, ("_action", "Submit"), ("handleInteractability", true));
            var clicks = 0;
            button.Button.onClick.AddListener(() => clicks++);
            Frames(2);
            Press("Submit");
            Assert.Equal(1, clicks);

            // With the action disabled and the change event raised, the button becomes
            // non-interactable because handleInteractability is on, and presses are ignored.
            RewiredControllerMapHandler.instance.DisableActionMap("Submit");
            RewiredControllerMapHandler.instance.RaiseChangedEvent();
            Assert.False(button.Button.interactable);
            Press("Submit");
            Assert.Equal(1, clicks);

            // Once re-enabled, the button is interactable again, until a new focus stack named
            // Dialog appears and takes focus from Screen.
            RewiredControllerMapHandler.instance.EnableAllAction();
            RewiredControllerMapHandler.instance.RaiseChangedEvent();
            Assert.True(button.Button.interactable);
            Make<InputFocusStack>("Dialog", null, ("focuserName", "Dialog"));
            Frames(2);
            Assert.False(button.Button.interactable);
            Press("Submit");
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ButtonDoesNotPerformInItsActivationFrame()
        {
            Scene();
            var button = Control<RewiredButton, Button>("OK", Vector3.zero, ("_action", "Submit"));
            var clicks = 0;
            button.Button.onClick.AddListener(() => clicks++);
            var dialog = Make<InputFocusStack>("Dialog", null, ("focuserName", "Dialog"));
            Frames(2);
            // Deactivating the dialog gives focus back to Screen in this frame; Perform does
            // nothing in that same frame, and one frame later it clicks.
            dialog.gameObject.SetActive(false);
            button.Perform();
            Assert.Equal(0, clicks);
            Frames(1);
            button.Perform();
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ConfirmationPatternClicksAfterTheShownActionInARowAndAWrongPressStartsOver()
        {
            Scene();
            var allowed = new List<string> { "Submit", "Cancel" };
            // Pattern length 2: the control picks its Action from the two allowed actions, and two
            // presses of it in a row click the button.
            var button = Control<RewiredButton_ConfirmationPattern, Button>("Confirm", Vector3.zero, ("allowedButtonActions", allowed), ("controllerPatternLength", 2));
            var prompt = new GameObject("Prompt");
            prompt.SetActive(false);
            prompt.transform.SetParent(button.transform, false);
            // A visibility widget that is visible only while the performed count is 0.
            var atZero = Add<RewiredButton_ConfirmationPatternPatternStateVisibility>(prompt, ("onPerformedCount", 0));
            prompt.SetActive(true);
            var clicks = 0;
            button.Button.onClick.AddListener(() => clicks++);
            Frames(3);
            Assert.True(atZero.IsVisible);

            // The test works with whichever action the control picked; pressing the other allowed
            // action resets the count to 0.
            Press(button.Action);
            Assert.Equal(1, button.ControllerPatternPerformedCount);
            Assert.False(atZero.IsVisible);
            Press(button.Action == "Submit" ? "Cancel" : "Submit");
            Assert.Equal(0, button.ControllerPatternPerformedCount);
            Assert.True(atZero.IsVisible);

            // A full run after the reset: the first press brings the count to 1, and the second
            // completes the pattern and clicks.
            Press(button.Action);
            Assert.Equal(0, clicks);
            Press(button.Action);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void HeldRightMovesTheSelectedSliderAndReleaseEndsTheDrag()
        {
            Scene(navigator: true);
            // Navigateable only, so the navigator selects the slider and Right moves it; the
            // EndDrag entry counts how often a drag ends.
            var slider = Control<RewiredSlider, Slider>("Volume", Vector3.zero, ("_handling", RewiredSelectable.HandlingEnum.Navigateable));
            var trigger = slider.GetComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.EndDrag };
            var ends = 0;
            entry.callback.AddListener(_ => ends++);
            trigger.triggers.Add(entry);
            Frames(3);

            // Full Right held for 60 frames moves the value to about 0.5, and release ends the
            // drag once. Horizontal at -0.5 for another 60 frames moves it back by half that
            // amount, to 0.25. The asserts compare to two decimal places.
            ReInput.SetInput("Right", 1f);
            Frames(60);
            Assert.Equal(0.5f, slider.Slider.value, 2);
            ReInput.SetInput("Right", 0f);
            Frames(2);
            Assert.Equal(1, ends);

            ReInput.SetInput("Horizontal", -0.5f);
            Frames(60);
            Assert.Equal(0.25f, slider.Slider.value, 2);
        }

        [Fact]
        public void DropdownStepsToTheNextOptionAndWraps()
        {
            Scene();
            var dropdown = Control<RewiredDropdown, TMPro.TMP_Dropdown>("Quality", Vector3.zero, ("_action", "Submit"));
            // Two options: each Submit steps to the next one, and from the last (index 1) it wraps
            // to 0.
            dropdown.Dropdown_TMP.options.AddRange(new[] { new TMPro.TMP_Dropdown.OptionData(), new TMPro.TMP_Dropdown.OptionData() });
            Frames(2);
            Press("Submit");
            Assert.Equal(1, dropdown.Dropdown_TMP.value);
            Press("Submit");
            Assert.Equal(0, dropdown.Dropdown_TMP.value);
        }

        [Fact]
        public void NavigatorSelectsMovesAndSubmitsTheSelection()
        {
            Scene(navigator: true);
            // An empty action, so these buttons respond only through the navigator's submit. Top
            // and Right sit on one row and Bottom sits below Top.
            var top = Control<RewiredButton, Button>("Top", new Vector3(500, 600, 0), ("_handling", Both), ("_action", ""));
            var bottom = Control<RewiredButton, Button>("Bottom", new Vector3(500, 300, 0), ("_handling", Both), ("_action", ""));
            var right = Control<RewiredButton, Button>("Right", new Vector3(900, 600, 0), ("_handling", Both), ("_action", ""));
            // Top links explicitly to Right; the other moves rely on the screen-space search.
            top.Selectable.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = right.Selectable };
            var clicks = 0;
            bottom.Button.onClick.AddListener(() => clicks++);
            Frames(3);
            // Once the navigator starts, the first control is selected without any input, both in
            // the navigator and in the EventSystem.
            Assert.Same(top, Navigator().SelectedSelectable);
            Assert.Same(top.gameObject, EventSystem.current.currentSelectedGameObject);

            Press("Right");
            Assert.Same(right, Navigator().SelectedSelectable);
            // Left from Right returns to Top, and Down then reaches Bottom.
            Press("Left");
            Press("Down");
            Assert.Same(bottom, Navigator().SelectedSelectable);
            Assert.Same(bottom.gameObject, EventSystem.current.currentSelectedGameObject);

            // Selecting through the EventSystem directly does not stick: within one frame the
            // navigator restores its own selection.
            EventSystem.current.SetSelectedGameObject(top.gameObject);
            Frames(1);
            Assert.Same(bottom.gameObject, EventSystem.current.currentSelectedGameObject);
            Press("Submit");
            Assert.Equal(1, clicks);

            // A link back to the control itself is no move: the screen-space search finds the top.
            bottom.Selectable.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = bottom.Selectable };
            Press("Up");
            Assert.Same(top, Navigator().SelectedSelectable);

            // A bound control this navigator does not hold (unregistered) is no place to move from.
            var exceptions = 0;
            // Exceptions raised during frame updates are logged rather than thrown to the test, so
            // they are counted through Unity's log callback.
            Application.LogCallback count = (text, stack, type) => { if (type == LogType.Exception) exceptions++; };
            Application.logMessageReceived += count;
            Navigator().Unregister(top);
            EventSystem.current.SetSelectedGameObject(top.gameObject);
            Press("Down");
            Application.logMessageReceived -= count;
            Assert.Equal(0, exceptions);
            Assert.Same(top, Navigator().SelectedSelectable);
        }

        private static RewiredSelectablesNavigator_Generic Navigator() => Object.FindObjectOfType<RewiredSelectablesNavigator_Generic>();

        [Fact]
        public void ControllerMapsFollowTheCategoryAndSwitchedActions()
        {
            // Called before ReInput and the handler exist; once started, the handler applies the
            // stored category, turning Menu off and Game on.
            RewiredControllerMapHandler.SetControllerMaps("Game");
            ReInput.Initialize(1, Actions, "Menu", "Game");
            var handler = Make<RewiredControllerMapHandler>("RewiredControllerMapHandler");
            var changes = 0;
            handler.ControllerMapChanged += () => changes++;
            Frames(2);
            var maps = ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps();
            Assert.Equal(new[] { false, true }, System.Linq.Enumerable.Select(maps, m => m.enabled));

            // With the handler running, switching updates the maps at once and raises
            // ControllerMapChanged one time.
            RewiredControllerMapHandler.SetControllerMaps("Menu");
            Assert.Equal(new[] { true, false }, System.Linq.Enumerable.Select(maps, m => m.enabled));
            Assert.Equal(1, changes);

            // A disabled action also stops Rewired's own input events for it, not only the Rewired
            // controls.
            handler.DisableActionMap("Submit");
            Assert.False(handler.ActionEnabled("Submit"));
            var submits = 0;
            ReInput.players.GetPlayer(0).AddInputEventDelegate(_ => submits++, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Submit");
            Press("Submit");
            Assert.Equal(0, submits);
            handler.EnableActionMap("Submit");
            Press("Submit");
            Assert.Equal(1, submits);
        }
    }
}
