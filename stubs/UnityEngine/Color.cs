// Stand-in for UnityEngine.Color: an RGBA colour of floats with the members the game's scripts call.
namespace UnityEngine
{
    public partial struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;
    }
}
