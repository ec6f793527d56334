// Stand-in for UnityEngine.SystemInfo: the machine's memory size in MB and its name as the device's name.
using System;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static string deviceName => Environment.MachineName;
    }
}
