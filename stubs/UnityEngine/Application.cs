// Plain stand-in for the engine's UnityEngine.Application.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static bool s_InLogCallback;

        public static event LogCallback logMessageReceived;

        public static string version
        {
            // A fixed value here; Unity returns the version set in the player settings.
            get { return "1.0.0"; }
        }

        public static string persistentDataPath
        {
            get { return EngineHost.PersistentDataPath; }
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null || s_InLogCallback)
            {
                return;
            }
            s_InLogCallback = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (System.Exception e)
            {
                System.Console.Error.WriteLine("[Exception in logMessageReceived] " + e);
            }
            finally
            {
                s_InLogCallback = false;
            }
        }

        internal static void ResetState()
        {
            logMessageReceived = null;
        }
    }
}
