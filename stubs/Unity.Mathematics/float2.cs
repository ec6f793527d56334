// Stand-in for Unity.Mathematics: the float2 vector and the math functions the game's scripts call.
using System;

namespace Unity.Mathematics
{
    /// <summary>
    /// Two floats with componentwise arithmetic and Vector2 conversions; math wraps System.Math and
    /// MathF.
    /// </summary>
    public struct float2 : IEquatable<float2>
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator float2(float v) => new float2(v, v);
        public static implicit operator UnityEngine.Vector2(float2 v) => new UnityEngine.Vector2(v.x, v.y);
        public static implicit operator float2(UnityEngine.Vector2 v) => new float2(v.x, v.y);

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator -(float2 a) => new float2(-a.x, -a.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator *(float a, float2 b) => new float2(a * b.x, a * b.y);
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);

        public bool Equals(float2 other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is float2 other && Equals(other);
        /// <summary>
        /// Uses HashCode.Combine, seeded anew each process, unlike Unity.Mathematics, whose
        /// math.hash gives the same value every run.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"float2({x}f, {y}f)";
    }

    public static class math
    {
        public static float max(float a, float b) => Math.Max(a, b);
        public static float min(float a, float b) => Math.Min(a, b);
        public static float abs(float v) => Math.Abs(v);
        public static float sign(float v) => v > 0f ? 1f : (v < 0f ? -1f : 0f);
        public static float pow(float a, float b) => MathF.Pow(a, b);
        public static float exp(float v) => MathF.Exp(v);
        public static float lerp(float a, float b, float t) => a + t * (b - a);
        public static float dot(float2 a, float2 b) => a.x * b.x + a.y * b.y;
        public static float length(float2 v) => MathF.Sqrt(dot(v, v));
    }
}
