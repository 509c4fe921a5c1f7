using MTUnity.Purchase;

/// <summary>
/// The gift box of the daily coin sale promotion: it holds the offered DiamondPayItem (info) and
/// closes with its buttons.
/// </summary>
public class CoinSaleGiftBoxPop : PlainPopupBox
{
    /// <summary>
    /// True when the store has a price for the item, so the sale can be offered.
    /// </summary>
    public static bool PriceAvailable(DiamondPayItem item)
    {
        if (item == null || string.IsNullOrEmpty(item.iapId))
        {
            return false;
        }
        string price = MTPurchaseManager.Instance.PriceStringOfItem(item.iapId);
        return !string.IsNullOrEmpty(price) && price != "-";
    }
}
