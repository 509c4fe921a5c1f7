using ScientificRevenuePlugin;

/// <summary>
/// Plain stand-in for the pricing SDK's settings: maps its payment wall slots to gift products.
/// The SDK names no slots here, so no slot has a product.
/// </summary>
public class SrDataConfig
{
    private static SrDataConfig _instance;

    public static SrDataConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SrDataConfig();
            }
            return _instance;
        }
    }

    private SrDataConfig()
    {
    }

    public SRIAP GetIap(ScientificRevenuePurchase.PaymentWallSlot slot)
    {
        return null;
    }
}
