// Stand-in for UnityEngine.Debug (engine, not rebuilt): logs to stdout; draw calls do nothing.
using System;
namespace UnityEngine
{
    /// <summary>
    /// Each logging call ends in Write, which prints to standard output, prefixes every type but
    /// Log, and raises logged; context arguments are ignored, and Break does nothing where Unity
    /// pauses the editor.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public static class Debug
    {
        /// <summary>Raised for every log line (host/tests may capture).</summary>
        public static event Action<string, LogType> logged;
        public static bool isDebugBuild => true;
        static void Write(LogType type, object message)
        {
            string s = message?.ToString() ?? "Null";
            Console.Out.WriteLine(type == LogType.Log ? s : $"[{type}] {s}");
            logged?.Invoke(s, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
