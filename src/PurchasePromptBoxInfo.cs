using MTUnity.Purchase;

/// <summary>
/// The outcome of a purchase shown to the user after the store answers.
/// </summary>
public class PurchasePromptBoxInfo
{
    public readonly MTPurchaseResult result;
    public readonly string iapId;

    public PurchasePromptBoxInfo(MTPurchaseResult result, string iapId)
    {
        this.result = result;
        this.iapId = iapId;
    }
}
