// Stand-in for UnityEngine.Input: no input device; the host (or a test) sets the touch count.
namespace UnityEngine
{
    public static partial class Input
    {
        public static int touchCount { get; set; }
    }
}
