/// <summary>
/// Map button of the Amazon gift card promotion.
/// </summary>
public class AmazonGiftEntry : MapButtonEntry
{
}
