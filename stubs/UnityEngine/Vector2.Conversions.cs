// Stand-in for UnityEngine.Vector2 (continued): the conversion from Vector3 (z dropped), the unit
// vector and equality.
namespace UnityEngine
{
    public partial struct Vector2
    {
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public Vector2 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    }
}
