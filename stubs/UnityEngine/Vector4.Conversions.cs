// Stand-in for UnityEngine.Vector4's conversions from the smaller vectors (missing parts are zero).
namespace UnityEngine
{
    public partial struct Vector4
    {
        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);

        public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0f, 0f);
    }
}
