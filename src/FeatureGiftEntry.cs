/// <summary>
/// Map button of the feature sale promotion.
/// </summary>
public class FeatureGiftEntry : MapButtonEntry
{
}
