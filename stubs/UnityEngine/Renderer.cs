// Plain stand-in for the engine's UnityEngine.Renderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private bool m_Enabled = true;

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }
}
