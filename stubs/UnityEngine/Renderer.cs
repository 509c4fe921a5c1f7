// Plain stand-in for the engine's UnityEngine.Renderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private int m_SortingOrder;

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}
