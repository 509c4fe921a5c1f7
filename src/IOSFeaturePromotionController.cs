/// <summary>
/// Describes a promotion activity with a fixed type, name and single asset bundle. Its Init is
/// empty, it shows no level button decoration and it returns a user model with no members of its
/// own.
/// </summary>
public class IOSFeaturePromotionController :  ActivityController
{
    IOSFeaturePromotionUserModel _userModel = new IOSFeaturePromotionUserModel();
    public override ActivityType GetActivityType()
    {
        return ActivityType.Apple_Feature_0801;
    }

    public override string GetActivityName()
    {
        return "IOS_20180801_促销礼包";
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
    public override bool HasLvBtnDeco{ get { return false; } }
}

/// <summary>
/// Declares no members, so it stores only what ActivityUserModel itself holds.
/// </summary>
public class IOSFeaturePromotionUserModel : ActivityUserModel
{
}
