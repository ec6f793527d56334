// Stand-in for UnityEngine.Debug.DrawLine: an editor gizmo; draws nothing here.
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }
}
