// Stand-in for UnityEngine.Debug: each message is one line on standard output, with its level.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message) => Console.WriteLine("[" + level + "] " + (message ?? "Null"));

        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        internal static void LogException(Exception exception) => Write("Exception", exception);

        // Nothing is drawn: there is no renderer.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
