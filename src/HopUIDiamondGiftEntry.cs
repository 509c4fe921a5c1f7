/// <summary>
/// Map button of the daily coin sale gift.
/// </summary>
public class HopUIDiamondGiftEntry : MapButtonEntry
{
}
