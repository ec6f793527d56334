// Stand-in for Unity.Mathematics.float4: a four-part vector with the sums and scaling the game's jobs use.
namespace Unity.Mathematics
{
    public struct float4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float4(float2 xy, float z, float w) : this(xy.x, xy.y, z, w)
        {
        }

        public static float4 operator +(float4 a, float4 b) => new float4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static float4 operator *(float4 a, float b) => new float4(a.x * b, a.y * b, a.z * b, a.w * b);
    }
}
