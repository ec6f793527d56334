// Stand-in for TextMeshPro's TMP_Dropdown: its options and the selected index (kept within the
// options, a change reported to onValueChanged), plain state.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int valueIndex;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>
        /// The shown label, as RefreshShownValue last set it.
        /// </summary>
        public string captionText { get; private set; }

        public int value
        {
            get => valueIndex;
            set
            {
                var index = options.Count == 0 ? value : Mathf.Clamp(value, 0, options.Count - 1);
                if (index == valueIndex)
                    return;
                valueIndex = index;
                RefreshShownValue();
                onValueChanged.Invoke(index);
            }
        }

        public void RefreshShownValue() => captionText = valueIndex >= 0 && valueIndex < options.Count ? options[valueIndex].text : null;
    }
}
