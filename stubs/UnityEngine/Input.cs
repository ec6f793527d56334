// Stand-in for UnityEngine.Input: no input device; the start or a test sets the mouse position and
// the touch count.
namespace UnityEngine
{
    public static partial class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
    }
}
