// Stand-in for UnityEngine.Color: the preset colours the game's scripts use.
namespace UnityEngine
{
    public partial struct Color
    {
        public static Color black => new Color(0f, 0f, 0f, 1f);
    }
}
