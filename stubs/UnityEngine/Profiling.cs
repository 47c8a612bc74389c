// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: UnityEngine.Profiling, UnityEngine.Networking and UnityEngine.Assertions. The last two
// are only imported by the scripts; each holds one type so that the namespace exists.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>The memory the process has reserved (its working set).</summary>
        public static long GetTotalReservedMemoryLong() { return System.Environment.WorkingSet; }
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
