// Stand-in for UnityEngine.Quaternion: a rotation (x, y, z, w) in the engine's conventions (left-handed, Euler order Z, X, Y).
using System;
using System.Globalization;

namespace UnityEngine
{
    public partial struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));

        /// <summary>Sets the rotation from Euler angles in degrees, as <see cref="Euler"/> does.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of Euler (Z, then X, then Y), each angle in [0, 360).
                var sinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
                var ex = MathF.Asin(sinX);
                var ey = Mathf.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                var ez = Mathf.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return new Vector3(Normalize(ex * Mathf.Rad2Deg), Normalize(ey * Mathf.Rad2Deg), Normalize(ez * Mathf.Rad2Deg));
            }
            set => this = Euler(value);
        }

        /// <summary>
        /// Rotates z degrees about the z axis, then x degrees about the x axis, then y degrees about the y axis.
        /// </summary>
        public static Quaternion Euler(Vector3 euler) =>
            AxisRotation(0f, 1f, 0f, euler.y) * AxisRotation(1f, 0f, 0f, euler.x) * AxisRotation(0f, 0f, 1f, euler.z);

        private static Quaternion AxisRotation(float ax, float ay, float az, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        private static float Normalize(float degrees) => Mathf.Repeat(degrees, 360f) % 360f;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var half = angle * Mathf.Deg2Rad * 0.5f;
            var n = axis.normalized * MathF.Sin(half);
            return new Quaternion(n.x, n.y, n.z, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        /// <summary>The rotation rhs followed by lhs.</summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(
            lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
            lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
            lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
            lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);

        /// <summary>Rotates the point (v + 2w(q×v) + 2q×(q×v)).</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        /// <summary>Each component in the given format, invariant culture: "(x, y, z, w)".</summary>
        public string ToString(string format) =>
            string.Format("({0}, {1}, {2}, {3})", x.ToString(format, CultureInfo.InvariantCulture),
                y.ToString(format, CultureInfo.InvariantCulture), z.ToString(format, CultureInfo.InvariantCulture),
                w.ToString(format, CultureInfo.InvariantCulture));
    }
}
