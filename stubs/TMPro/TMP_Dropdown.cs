// Stand-in for TextMeshPro's TMP_Dropdown: its options and the selected index, plain state.
using System.Collections.Generic;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public int value { get; set; }
    }
}
