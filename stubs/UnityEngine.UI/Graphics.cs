// Stand-in for the graphics of UnityEngine.UI (Graphic, MaskableGraphic, Image, RawImage, Text): plain state, nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
