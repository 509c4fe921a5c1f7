// Plain stand-in for the engine's UnityEngine.Debug: one line per message on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            string condition = exception.GetType().FullName + ": " + exception.Message;
            Emit(LogType.Exception, condition, exception.StackTrace ?? string.Empty);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Emit(type, text, string.Empty);
        }

        private static void Emit(LogType type, string condition, string stackTrace)
        {
            Console.Out.WriteLine("[" + Label(type) + "] " + condition);
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
            {
                Console.Error.WriteLine(stackTrace);
            }
            Application.RaiseLogMessage(condition, stackTrace, type);
        }

        private static string Label(LogType type)
        {
            switch (type)
            {
                case LogType.Warning: return "Warning";
                case LogType.Error: return "Error";
                case LogType.Assert: return "Assert";
                case LogType.Exception: return "Exception";
                default: return "Log";
            }
        }
    }
}
