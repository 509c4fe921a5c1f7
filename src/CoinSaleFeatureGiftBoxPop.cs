/// <summary>
/// The gift box of the featured coin sale promotion: it holds the offered DiamondPayItem (info) and closes with
/// its buttons.
/// </summary>
public class CoinSaleFeatureGiftBoxPop : PlainPopupBox
{
}
