// Stand-in for UnityEngine.TextAsset: an asset holding the bytes of a text or binary file (made by the host from bytes).
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
    }
}
