// Plain stand-in for the engine's UnityEngine.Behaviour.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour mb)
                {
                    EngineHost.RefreshBehaviour(mb);
                }
            }
        }
    }
}
