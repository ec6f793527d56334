// Stand-in for UnityEngine.SystemInfo: the machine's memory size in MB.
namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static int systemMemorySize => (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
