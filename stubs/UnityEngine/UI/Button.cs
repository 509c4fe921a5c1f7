// Plain stand-in for the engine's UnityEngine.UI.Button.
namespace UnityEngine.UI
{
    public class Button : Selectable
    {
    }
}
