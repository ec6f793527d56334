// Stand-in for UnityEngine.TextAsset: an asset holding a text or binary file (made by the host from
// its text or bytes).
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
            text = System.Text.Encoding.UTF8.GetString(bytes);
        }

        public TextAsset(string text)
        {
            this.text = text;
            bytes = System.Text.Encoding.UTF8.GetBytes(text);
        }

        public byte[] bytes { get; }

        public string text { get; }
    }
}
