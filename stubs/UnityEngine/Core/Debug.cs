// Stand-in for the Unity engine: Debug (log to standard output; errors and exceptions to standard error).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Fixed to false in this stub, while Unity returns true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;

        internal static void Write(LogType type, string message, string stack)
        {
            bool err = type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            (err ? Console.Error : Console.Out).WriteLine(prefix + message);
            Application.RaiseLog(message, stack ?? "", type);
        }

        public static void Log(object message) => Write(LogType.Log, Str(message), null);
        /// <summary>
        /// Each context overload here drops its object, while Unity ties the console message to
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, Str(message), null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString(), exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        static string Str(object m) => m == null ? "Null" : m.ToString();
    }
}
