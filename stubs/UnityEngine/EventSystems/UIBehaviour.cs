// Plain stand-in for the engine's UnityEngine.EventSystems.UIBehaviour.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
