using MTUnity;

/// <summary>
/// Serves a part of the game outside this project: it never has anything to show here.
/// </summary>
public class OrderActionDeepLinkAward : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.DeepLinkAward;
    }

    public bool Execute()
    {
        return false;
    }
}
