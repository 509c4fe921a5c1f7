/// <summary>
/// The user's daily count of passed levels, which serves a part of the game outside this project.
/// </summary>
public class DailyPassLevelCountUserModel : KeptDataModel
{
    public override string GetMainKey()
    {
        return "dailyPassLevelCount";
    }
}
