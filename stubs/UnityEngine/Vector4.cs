// Stand-in for UnityEngine.Vector4: the 4D vector with the members the game's scripts call.
using System.Globalization;

namespace UnityEngine
{
    public partial struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>z and w become 0.</summary>
        public Vector4(float x, float y) : this(x, y, 0f, 0f)
        {
        }

        /// <summary>Keeps x and y.</summary>
        public static implicit operator Vector2(Vector4 v) => new Vector2(v.x, v.y);

        /// <summary>Each component in the given format, invariant culture: "(x, y, z, w)".</summary>
        public string ToString(string format) =>
            string.Format("({0}, {1}, {2}, {3})", x.ToString(format, CultureInfo.InvariantCulture),
                y.ToString(format, CultureInfo.InvariantCulture), z.ToString(format, CultureInfo.InvariantCulture),
                w.ToString(format, CultureInfo.InvariantCulture));
    }
}
