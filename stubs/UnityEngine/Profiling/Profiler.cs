// Stand-in for UnityEngine.Profiling.Profiler: samples are counted, nothing is measured.
namespace UnityEngine.Profiling
{
    public static partial class Profiler
    {
        public static int OpenSamples { get; private set; }

        public static void BeginSample(string name) => OpenSamples++;

        public static void BeginSample(string name, Object targetObject) => OpenSamples++;

        public static void EndSample() => OpenSamples--;
    }
}
