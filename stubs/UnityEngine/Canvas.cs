// Stand-in for UnityEngine.Canvas: no layout pass to force; positions are the transforms' own.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
