// Plain stand-in for the engine's UnityEngine.Time; EngineHost.RunFrame advances it.
namespace UnityEngine
{
    /// <summary>Time is not scaled here, so game time and real time run together, except while
    /// the app is in the background: then only the real-time clock moves (EngineHost.PassRealtime).</summary>
    public static class Time
    {
        internal static double s_Time;
        internal static double s_Realtime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float time { get { return (float)s_Time; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            if (dt < 0f)
            {
                dt = 0f;
            }
            frameCount++;
            deltaTime = dt;
            s_Time += dt;
            s_Realtime += dt;
        }

        internal static void ResetState()
        {
            deltaTime = 0f;
            s_Time = 0;
            s_Realtime = 0;
            frameCount = 0;
        }
    }
}
