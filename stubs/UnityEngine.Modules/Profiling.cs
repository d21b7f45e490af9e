// Stand-in for UnityEngine.Profiling: memory figures of the managed heap.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoUsedSizeLong() => System.GC.GetTotalMemory(false);

        public static long GetMonoHeapSizeLong() => System.GC.GetGCMemoryInfo().HeapSizeBytes;
    }
}
