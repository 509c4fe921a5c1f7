// Plain stand-in for the engine's UnityEngine.EventSystems.EventSystem: only "current" is kept.
namespace UnityEngine.EventSystems
{
    /// <summary>Nothing here makes an event system, so current is always null.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current
        {
            get { return null; }
        }
    }
}
