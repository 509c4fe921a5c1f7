/// <summary>
/// The gift box of the find-ducks gift promotion: it holds the offered DiamondPayItem (info) and closes with
/// its buttons.
/// </summary>
public class FindDucksGiftBox : PlainPopupBox
{
}
