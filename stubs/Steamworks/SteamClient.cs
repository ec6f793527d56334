// Stand-in for Facepunch.Steamworks' SteamClient and its id types: the Steam client is not running
// here, so Init fails (throws) and no user is signed in.
using System;

namespace Steamworks
{
    public enum Result
    {
        OK = 1
    }

    public struct SteamId
    {
        public ulong Value;

        public override string ToString() => Value.ToString();
    }

    public struct AppId
    {
        public uint Value;
    }

    public static class SteamClient
    {
        public static bool IsValid { get; private set; }

        public static SteamId SteamId => default;

        public static string Name => "";

        /// <summary>
        /// Not started through Steam's client, so no relaunch is asked for.
        /// </summary>
        public static bool RestartAppIfNecessary(uint appid) => false;

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            throw new Exception("Steam is not running.");
        }

        public static void Shutdown()
        {
            IsValid = false;
        }
    }
}
