// Stand-in for Rewired's event types: the data passed to input event delegates, the event and
// update-loop kinds used, and a controller's connection event.
namespace Rewired
{
    public struct InputActionEventData
    {
        private readonly float value;

        internal InputActionEventData(string actionName, float value)
        {
            this.actionName = actionName;
            this.value = value;
        }

        public string actionName { get; }

        public float GetAxis() => value;
    }

    public enum UpdateLoopType
    {
        Update
    }

    public enum InputActionEventType
    {
        ButtonJustPressed,
        ButtonPressed,
        AxisActiveOrJustInactive
    }

    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public class ControllerStatusChangedEventArgs
    {
        public ControllerStatusChangedEventArgs(ControllerType controllerType, int controllerId)
        {
            this.controllerType = controllerType;
            this.controllerId = controllerId;
        }

        public ControllerType controllerType { get; }

        public int controllerId { get; }
    }
}
