// Stand-in for UnityEngine.Input: the mouse position only, which the start or a test sets (the
// stand-in's mouse).
namespace UnityEngine
{
    public static partial class Input
    {
        public static Vector3 mousePosition { get; set; }
    }
}
