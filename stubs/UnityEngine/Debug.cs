// Plain stand-in for the engine's UnityEngine.Debug: one line per message on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            string condition = exception.GetType().FullName + ": " + exception.Message;
            Emit(LogType.Exception, condition, exception.StackTrace ?? string.Empty);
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
                case LogType.Exception: return "Exception";
                default: return "Log";
            }
        }
    }
}
