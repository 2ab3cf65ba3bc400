// Stand-in for UnityEngine.Debug (plain stand-in: log lines go to standard output and to
// Application.logMessageReceived; drawing calls do nothing).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This is always true in this stub. In Unity it is true only in the Editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message, null);

        public static void Log(object message, Object context) => Write(LogType.Log, message, context);

        public static void LogWarning(object message) => Write(LogType.Warning, message, null);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);

        public static void LogError(object message) => Write(LogType.Error, message, null);

        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
            Console.Out.WriteLine("[Exception] " + exception);
        }

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void Assert(bool condition, object message = null)
        {
            if (!condition)
            {
                // This stub logs the failure as LogType.Error, unlike Unity, whose Debug.Assert
                // logs with LogType.Assert.
                LogError("Assertion failed: " + message);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 direction, Color color = default, float duration = 0f)
        {
        }

        private static void Write(LogType type, object message, Object context)
        {
            var text = message?.ToString() ?? "Null";
            Application.Report(text, Environment.StackTrace, type);
            Console.Out.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }
}
