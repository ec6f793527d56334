// Stand-in for UnityEngine.Renderer: its world-space bounds, kept as set; nothing is drawn.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public Bounds bounds { get; set; }
    }
}
