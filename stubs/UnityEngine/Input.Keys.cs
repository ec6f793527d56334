// Stand-in for UnityEngine.Input's keys and mouse buttons: no device; the start or a test puts the keys
// and buttons pressed down this frame in KeysDown and MouseButtonsDown (and empties them afterwards).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        public static HashSet<KeyCode> KeysDown { get; } = new HashSet<KeyCode>();

        public static HashSet<int> MouseButtonsDown { get; } = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

        public static bool GetMouseButtonDown(int button) => MouseButtonsDown.Contains(button);
    }
}
