using MTUnity;

/// <summary>
/// Serves a part of the game outside this project: it never has anything to show here.
/// </summary>
public class OrderActionEvaluationBox : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.EvaluationBox;
    }

    public bool Execute()
    {
        return false;
    }
}
