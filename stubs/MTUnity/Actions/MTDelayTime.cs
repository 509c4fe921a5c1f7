// Working replacement of the company framework's MTDelayTime, written from its callers.
namespace MTUnity.Actions
{
    /// <summary>Waits for its duration.</summary>
    public class MTDelayTime : MTAction
    {
        public MTDelayTime(float duration) : base(duration)
        {
        }
    }
}
