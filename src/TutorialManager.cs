/// <summary>
/// The guided tutorials. Tutorial is the one running, null when none runs (no tutorial runs in
/// this part); TutorialStartEvent is raised with a tutorial's id when one starts.
/// </summary>
public class TutorialManager
{
    public const string TutorialStartEvent = "TutorialManager.TutorialStartEvent";

    private static TutorialManager _current;

    public static TutorialManager Current
    {
        get
        {
            if (_current == null)
            {
                _current = new TutorialManager();
            }
            return _current;
        }
    }

    public object Tutorial { get; private set; }
}
