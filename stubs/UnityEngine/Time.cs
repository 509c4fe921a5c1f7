// Plain stand-in for the engine's UnityEngine.Time; EngineHost.RunFrame advances it.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static double s_LevelTime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static float timeSinceLevelLoad { get { return (float)s_LevelTime; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            if (dt < 0f)
            {
                dt = 0f;
            }
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            s_Time += deltaTime;
            s_LevelTime += deltaTime;
            s_UnscaledTime += dt;
            s_Realtime += dt;
        }

        internal static void ResetState()
        {
            s_TimeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_Realtime = 0;
            s_LevelTime = 0;
            frameCount = 0;
        }
    }
}
