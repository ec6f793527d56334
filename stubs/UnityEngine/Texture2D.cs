// Stand-in for UnityEngine.Texture2D: a picture of its size whose pixels stay blank (black), as nothing
// is rendered; ReadPixels leaves them so and EncodeToPNG writes it as a real PNG file (RGB, 8 bits).
// It keeps its format, filter mode and the raw bytes loaded into it.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public partial class Texture2D : Texture
    {
        internal byte[] rawData;

        /// <summary>
        /// mipChain is ignored here; Unity builds mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain)
        {
        }

        public TextureFormat format { get; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public void LoadRawTextureData(byte[] data) => rawData = (byte[])data.Clone();

        public void Apply()
        {
        }

        /// <summary>
        /// Pixels stay blank here; Unity copies this rectangle of the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Encodes a black RGB image whatever the format or the bytes loaded; Unity encodes the
        /// texture's own pixels.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 3]; // filter byte 0, then the blank RGB row
                for (var y = 0; y < height; y++)
                    zlib.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            WriteInt(png, data.Length);
            png.Write(typeAndData);
            WriteInt(png, (int)Crc32(typeAndData));
        }

        private static void WriteInt(Stream stream, int value) =>
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });

        private static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
