using MTUnity;

/// <summary>
/// Serves a part of the game outside this project: it never has anything to show here.
/// </summary>
public class OrderActionDailyBonus : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.DailyBonus;
    }

    public bool Execute()
    {
        return false;
    }
}
