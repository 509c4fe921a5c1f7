/// <summary>
/// The gift box of the Amazon gift promotion: it holds the offered DiamondPayItem (info) and closes with
/// its buttons.
/// </summary>
public class AmazonGiftBox : PlainPopupBox
{
}
