// Stand-in for UnityEngine.SystemInfo: the device's name is the host machine's name.
using System;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
    }
}
