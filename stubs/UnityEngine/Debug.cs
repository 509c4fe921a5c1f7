// Plain stand-in for the engine's UnityEngine.Debug: one line per message on standard output.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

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
            Emit(type, text, type == LogType.Error ? CallerStackTrace() : string.Empty);
        }

        // The caller's frames as the engine writes them, one "Class:Method ()" a line.
        private static string CallerStackTrace()
        {
            StringBuilder sb = new StringBuilder();
            foreach (StackFrame frame in new StackTrace(3).GetFrames())
            {
                MethodBase method = frame.GetMethod();
                if (method != null && method.DeclaringType != null)
                {
                    sb.Append(method.DeclaringType.FullName).Append(':').Append(method.Name).Append(" ()\n");
                }
            }
            return sb.ToString();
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
