namespace MTUnity
{
    /// <summary>
    /// An action the map runs in turn through OrderActionManager. Execute returns true when it
    /// showed something, so the queue waits for it to close before asking the actions again.
    /// </summary>
    public interface IOrderAction
    {
        IOrderActionType CurrOrderActionType();

        bool Execute();
    }
}
