/*
 * Reports the Mono heap's reserved and used sizes through Unity's Profiler, converted from bytes
 * to whole megabytes.
 */
using UnityEngine.Profiling;

namespace GameCore
{
    public class GCProfiler : IGCTools
    {
        public long get_heap_size()
        {
            return Profiler.GetMonoHeapSizeLong () / 1024 / 1024;
        }

        public long get_used_size()
        {
            return Profiler.GetMonoUsedSizeLong () / 1024 / 1024;
        }
    }
}
