// Stand-in for UnityEngine.Color: the preset colours of the debug lines.
namespace UnityEngine
{
    public partial struct Color
    {
        public static Color red => new Color(1f, 0f, 0f, 1f);

        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);

        public static Color blue => new Color(0f, 0f, 1f, 1f);
    }
}
