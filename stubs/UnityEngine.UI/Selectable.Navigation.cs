// Stand-in for UnityEngine.UI selection and navigation: Select makes the control the event
// system's selection; explicit navigation links answer FindSelectableOn… (automatic navigation by
// layout is not simulated); Slider and Dropdown hold their value (a slider reports a change to onValueChanged).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None,
            Automatic,
            Explicit
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public partial class Selectable
    {
        public Navigation navigation { get; set; }

        public virtual bool IsInteractable() => interactable;

        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        public Selectable FindSelectableOnUp() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnUp : null;

        public Selectable FindSelectableOnDown() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnDown : null;

        public Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnLeft : null;

        public Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnRight : null;
    }

    /// <summary>
    /// The value is kept between minValue and maxValue.
    /// </summary>
    public class Slider : Selectable
    {
        private float sliderValue;

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => sliderValue;
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == sliderValue)
                    return;
                sliderValue = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public int value { get; set; }
    }
}
