// Stand-in for UnityEngine.UI.CanvasScaler and ScrollRect: they keep the values set on them; no layout is computed.
namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        public float referencePixelsPerUnit { get; set; } = 100;
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
