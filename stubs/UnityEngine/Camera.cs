// Plain stand-in for the engine's UnityEngine.Camera: Camera.main is a blank camera made on first ask.
namespace UnityEngine
{
    /// <summary>
    /// Camera.main makes a new camera on first ask and keeps it, unlike Unity, which returns null
    /// when no enabled camera is tagged MainCamera.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private static Camera s_Main;

        [SerializeField] private float m_OrthographicSize = 5f;

        public static Camera main
        {
            get
            {
                if (s_Main == null)
                {
                    s_Main = EngineHost.CreateScenePlaceholder("Main Camera").GetComponent<Camera>();
                }
                return s_Main;
            }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        internal static void ResetState()
        {
            s_Main = null;
        }
    }
}
