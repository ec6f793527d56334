// Stand-in for UnityEngine.Color: the four-float constructor (r, g, b, a).
namespace UnityEngine
{
    public partial struct Color
    {
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
