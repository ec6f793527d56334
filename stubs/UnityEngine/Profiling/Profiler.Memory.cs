// Stand-in for the memory figures of UnityEngine.Profiling.Profiler: the managed heap's figures stand for the engine's; no graphics driver memory.
namespace UnityEngine.Profiling
{
    public static partial class Profiler
    {
        public static long GetAllocatedMemoryForGraphicsDriver() => 0;

        public static long GetTotalReservedMemoryLong() => System.GC.GetGCMemoryInfo().HeapSizeBytes;

        public static long GetTotalAllocatedMemoryLong() => System.GC.GetTotalMemory(false);
    }
}
