// Stand-in for the UI controls of UnityEngine.UI: plain state with working events; a test or the
// start "clicks" through onClick.Invoke() or by setting a toggle's isOn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public bool IsSelected { get; private set; }

        public virtual void OnSelect(BaseEventData eventData) => IsSelected = true;

        public virtual void OnDeselect(BaseEventData eventData) => IsSelected = false;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool isOnValue;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => isOnValue;
            set
            {
                if (isOnValue == value)
                    return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
