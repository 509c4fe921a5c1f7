// Plain stand-in for the engine's UnityEngine.Canvas.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
