// Stand-in for UnityEngine.Texture2D: keeps its size, format, filter mode and the raw bytes loaded
// into it; nothing is drawn.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public partial class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public TextureFormat format { get; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal byte[] rawData;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public void LoadRawTextureData(byte[] data) => rawData = (byte[])data.Clone();

        public void Apply()
        {
        }
    }
}
