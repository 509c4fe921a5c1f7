/// <summary>
/// Declares the Amazon gift-card promotion's type and asset bundle. Init does nothing and the user
/// model holds no extra state; PromotionAmazonGift reads the config id and time left from it.
/// </summary>
public class AmazonFeaturePromotionController : ActivityController
{
    PromotionUserModel _userModel = new PromotionUserModel();

    public override ActivityType GetActivityType()
    {
        return ActivityType.feature_promotion_amazon;
    }

    public override string[] GetABNames()
    {
        return new string[] { "commonfeature.ab" };
    }

    public override void Init()
    {
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    /// <summary>
    /// This activity adds no decoration to level buttons.
    /// </summary>
    public override bool HasLvBtnDeco { get { return false; } }

    private class PromotionUserModel : ActivityUserModel
    {
    }
}
