using MTUnity;

/// <summary>
/// Serves a part of the game outside this project: it never has anything to show here.
/// </summary>
public class OrderActionTaskUpdateShow : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.TaskUpdateShow;
    }

    public bool Execute()
    {
        return false;
    }
}
