/*
 * Tests two input helpers in the engine test harness: focus stacks that switch which checkers are
 * active, and a manager that tracks whether the player last used a controller or the mouse.
 * FocusProbe records its activation state so the tests can see when its parent stack gains or
 * loses focus. The tests call Frames between each change and the assertion that follows it.
 */
using Rewired;
using UnityEngine;
using Xunit;
using ZALVETIA.GameSDK.PlayerInput.Rewired;

namespace Game.Tests
{
    /// <summary>
    /// A focus-stack checker that records whether it is active.
    /// </summary>
    public class FocusProbe : InputFocusStackChecker
    {
        /// <summary>
        /// Set by the two overrides below, so it shows the last activation call the stack made on
        /// this checker.
        /// </summary>
        public bool IsActive;

        protected override void Activate() => IsActive = true;

        protected override void DeActivate() => IsActive = false;
    }

    public class RewiredTests : EngineTest
    {
        private static readonly string[] Actions = { "Submit", "Cancel", "Up", "Down", "Left", "Right", "Horizontal", "Vertical" };

        [Fact]
        public void FocusCheckerIsActiveOnlyWhileItsStackIsTheActiveOne()
        {
            var screen = Make<InputFocusStack>("Screen", null, ("focuserName", "Screen"));
            var control = Make<FocusProbe>("Control", screen.transform);
            // The probe sits under Screen, which is the only stack, so it is expected to be active
            // after two frames.
            Frames(2);
            Assert.True(control.IsActive);

            // A stack made later becomes the active one and takes focus away from the probe under
            // Screen.
            var dialog = Make<InputFocusStack>("Dialog", null, ("focuserName", "Dialog"));
            Frames(2);
            Assert.Same(dialog, InputFocusStack.ActiveStack);
            Assert.False(control.IsActive);

            // Deactivating the dialog is expected to hand focus back to Screen and reactivate its
            // probe.
            dialog.gameObject.SetActive(false);
            Frames(2);
            Assert.True(control.IsActive);

            // No Frames call comes before the assert, so disabling the component must deactivate
            // it at once.
            control.enabled = false;
            Assert.False(control.IsActive);
        }

        [Fact]
        public void PointerTypeFollowsControllerInputAndMouseMoves()
        {
            ReInput.Initialize(1, Actions, "Menu");
            var manager = Make<PointerTypeManager>("PointerTypeManager");
            var changes = 0;
            Frames(2);
            // The handler is added only after set-up frames, so the count holds just the two
            // switches made below: one to CONTROLLER and one to MOUSE.
            manager.OnInputTypeChanged += () => changes++;

            ReInput.SetInput("Horizontal", 0.5f);
            Frames(1);
            Assert.Equal(PointerTypeManager.PointerType.CONTROLLER, manager.LastPointerType);

            Input.mousePosition = new Vector3(10, 20, 0);
            Frames(1);
            Assert.Equal(PointerTypeManager.PointerType.MOUSE, manager.LastPointerType);
            Assert.Equal(2, changes);
        }
    }
}
