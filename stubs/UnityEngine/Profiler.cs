// Stand-in for Unity's Profiler: the managed heap's figures, taken from the .NET garbage collector.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        // Bytes in use by live and not yet collected objects.
        public static uint GetMonoUsedSize() { return Clamp(GC.GetTotalMemory(false)); }

        // Bytes the heap holds from the system, at least what is in use.
        public static uint GetMonoHeapSize()
        {
            return Clamp(Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GC.GetTotalMemory(false)));
        }

        static uint Clamp(long bytes) { return (uint)Math.Min(bytes, uint.MaxValue); }
    }
}
