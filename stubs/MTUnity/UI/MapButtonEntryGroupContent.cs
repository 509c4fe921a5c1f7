// Working replacement of the company framework's MapButtonEntryGroupContent, written from its callers.
namespace MTUnity.UI
{
    /// <summary>The folding content of a map button group.</summary>
    public class MapButtonEntryGroupContent
    {
        public enum State
        {
            Expanded,
            Collapsed,
        }
    }
}
