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
            string condition = exception.GetType().Name + ": " + exception.Message;
            Emit(LogType.Exception, condition, Frames(new StackTrace(exception, true), true));
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            // Only an error gets a stack trace here; Unity by default passes one with logs and
            // warnings as well.
            Emit(type, text, type == LogType.Error ? Frames(new StackTrace(1, true), false) : string.Empty);
        }

        // The frames as the engine writes them, one a line, up to the stand-in's reflection call:
        // "Class:Method ()" for an error, from its Debug:LogError frame on, "Class.Method (params)
        // (at file:line)" for an exception.
        private static string Frames(StackTrace trace, bool exception)
        {
            StringBuilder sb = new StringBuilder();
            foreach (StackFrame frame in trace.GetFrames())
            {
                MethodBase method = frame.GetMethod();
                Type type = method == null ? null : method.DeclaringType;
                if (type == null || type.Namespace == "System.Reflection" || type == typeof(RuntimeMethodHandle))
                {
                    break;
                }
                if (!exception)
                {
                    sb.Append(type.FullName).Append(':').Append(method.Name).Append(" ()\n");
                    continue;
                }
                sb.Append(type.FullName).Append('.').Append(method.Name).Append(" (");
                sb.AppendJoin(", ", Array.ConvertAll(method.GetParameters(), p => p.ParameterType + " " + p.Name)).Append(')');
                if (frame.GetFileName() != null)
                {
                    sb.Append(" (at ").Append(frame.GetFileName()).Append(':').Append(frame.GetFileLineNumber()).Append(')');
                }
                sb.Append('\n');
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
