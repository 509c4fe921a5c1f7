using MTUnity;

/// <summary>
/// Serves a part of the game outside this project: it never has anything to show here.
/// </summary>
public class OrderActionPurchaseNotice : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.PurchaseNotice;
    }

    public bool Execute()
    {
        return false;
    }
}
