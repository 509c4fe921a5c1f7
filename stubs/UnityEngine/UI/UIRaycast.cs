// Plain stand-in for the company's UnityEngine.UI.UIRaycast component (an invisible raycast target).
namespace UnityEngine.UI
{
    public class UIRaycast : MonoBehaviour
    {
        [SerializeField] private bool m_RaycastTarget = true;

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }
    }
}
