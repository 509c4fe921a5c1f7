using ScientificRevenuePlugin;

/// <summary>
/// Plain stand-in for the pricing SDK's wrapper. The SDK is not present here, so the player is never one of its
/// users and it names no payment wall slots.
/// </summary>
public static class ScientificRevenueManager
{
    public static bool isSrUser
    {
        get { return false; }
    }

    /// <summary>
    /// The slots of the named payment wall; none without the SDK.
    /// </summary>
    public static ScientificRevenuePurchase.PaymentWallSlot[] GetSolts(string paymentWallName)
    {
        return new ScientificRevenuePurchase.PaymentWallSlot[0];
    }

    /// <summary>
    /// Tags a user for the SDK's segments; nothing to tag without it.
    /// </summary>
    public static void AddUserTag(string tag)
    {
    }

    public static void RemoveUserTag(string tag)
    {
    }
}
