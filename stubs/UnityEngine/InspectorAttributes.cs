// Stand-in for the editor-facing attributes of UnityEngine (TextArea, ExecuteAlways, AddComponentMenu): markers, no effect.
using System;

namespace UnityEngine
{
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute()
        {
        }

        /// <summary>
        /// Counts ignored; Unity keeps them as minLines and maxLines.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
            componentMenu = menuName;
        }

        public string componentMenu { get; }
    }
}
