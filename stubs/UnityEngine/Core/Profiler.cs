// Stand-in for the Unity engine: Profiler (an estimate from the object's own fields; no native memory here).
using System.Reflection;

namespace UnityEngine
{
    public static class Profiler
    {
        public static int GetRuntimeMemorySize(Object o)
        {
            if (!o) return 0;
            int n = 0;
            for (var t = o.GetType(); t != null; t = t.BaseType)
                n += t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Length;
            return 16 + 8 * n;
        }
    }
}
