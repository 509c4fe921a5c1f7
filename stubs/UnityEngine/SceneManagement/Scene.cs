// Plain stand-in for the engine's UnityEngine.SceneManagement.Scene (scenes are not loaded here).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name; }
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(m_Name);
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Name == b.m_Name;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Name != b.m_Name;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.m_Name == m_Name;
        }

        public override int GetHashCode()
        {
            return m_Name == null ? 0 : m_Name.GetHashCode();
        }
    }
}
