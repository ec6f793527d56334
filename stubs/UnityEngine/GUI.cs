// Stand-in for the engine's immediate-mode GUI (GUI, GUIStyle, TextAnchor): nothing is drawn; each
// control is recorded for the frame's OnGUI pass, and a button or toggle "pressed" by the host (or a
// test) through Press(text) reports the click the next time it is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// One drawn control: its kind (Label, Button, TextField, Toggle), place and text.
        /// </summary>
        public readonly struct Control
        {
            public Control(string kind, Rect rect, string text)
            {
                Kind = kind;
                Rect = rect;
                Text = text;
            }

            public string Kind { get; }
            public Rect Rect { get; }
            public string Text { get; }

            public override string ToString() => $"{Kind} \"{Text}\"";
        }

        private static readonly List<string> pendingPresses = new List<string>();

        /// <summary>
        /// The controls drawn by the last OnGUI pass.
        /// </summary>
        public static List<Control> Drawn { get; } = new List<Control>();

        /// <summary>
        /// Clicks the next button or toggle drawn with this text.
        /// </summary>
        public static void Press(string text) => pendingPresses.Add(text);

        /// <summary>
        /// Called by the host before each OnGUI pass.
        /// </summary>
        internal static void BeginPass() => Drawn.Clear();

        internal static void Reset()
        {
            Drawn.Clear();
            pendingPresses.Clear();
        }

        public static void Label(Rect position, string text) => Drawn.Add(new Control("Label", position, text));

        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);

        public static bool Button(Rect position, string text)
        {
            Drawn.Add(new Control("Button", position, text));
            return pendingPresses.Remove(text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            Drawn.Add(new Control("Toggle", position, text));
            return pendingPresses.Remove(text) ? !value : value;
        }

        public static string TextField(Rect position, string text)
        {
            Drawn.Add(new Control("TextField", position, text));
            return text;
        }
    }
}
