// Stand-in for UnityEngine.Light: its colour, kept as set; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
