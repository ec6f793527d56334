// Stand-in for Facepunch.Steamworks' SteamFriends and SteamUtils: with no Steam client there is no
// overlay and no avatar.
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUtils
    {
        public static bool IsOverlayEnabled => false;
    }

    public static class SteamFriends
    {
        public static void OpenOverlay(string type)
        {
        }

        public static void OpenWebOverlay(string url, bool modal = false)
        {
        }

        public static Task<Image?> GetLargeAvatarAsync(SteamId steamid) => Task.FromResult<Image?>(null);
    }
}

namespace Steamworks.Data
{
    public struct Image
    {
        public uint Width;
        public uint Height;
        public byte[] Data;
    }
}
