// Stand-in for UnityEngine.TextureFormat: the pixel formats the game's scripts ask for.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }
}
