// Stand-in for UnityEngine.Vector2: the up/down constants, negation and the component-wise product.
namespace UnityEngine
{
    public partial struct Vector2
    {
        public static Vector2 up => new Vector2(0f, 1f);

        public static Vector2 down => new Vector2(0f, -1f);

        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);

        /// <summary>Component by component.</summary>
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    }
}
