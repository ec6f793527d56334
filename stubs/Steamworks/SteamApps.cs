// Stand-in for Facepunch.Steamworks' SteamApps: with no Steam client, the app is not owned, no DLC is
// installed and no game language is set.
namespace Steamworks
{
    public static class SteamApps
    {
        public static bool IsSubscribed => false;

        public static string GameLanguage => "";

        public static bool IsDlcInstalled(AppId appid) => false;
    }
}
