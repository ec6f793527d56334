// Stand-in for TMP_Text's font material: the shared material its font draws with, kept as set.
namespace TMPro
{
    public partial class TMP_Text
    {
        public UnityEngine.Material fontSharedMaterial { get; set; } = new UnityEngine.Material();
    }
}
