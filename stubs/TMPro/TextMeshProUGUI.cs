// Stand-in for TextMesh Pro (TextMeshProUGUI, TMP_Text, TMP_FontAsset): a UI text that keeps its text, rich-text flag and font; nothing is rendered.
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public partial class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public bool richText { get; set; } = true;

        public TMP_FontAsset font { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
