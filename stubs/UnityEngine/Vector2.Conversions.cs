// Stand-in for UnityEngine.Vector2: division by a number and the conversion from Vector3 (z is dropped).
namespace UnityEngine
{
    public partial struct Vector2
    {
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }
}
