// Plain stand-in for the engine's UnityEngine.WaitForEndOfFrame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
