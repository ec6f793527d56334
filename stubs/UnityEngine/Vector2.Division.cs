// Stand-in for more of UnityEngine.Vector2: division by a number.
namespace UnityEngine
{
    public partial struct Vector2
    {
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    }
}
