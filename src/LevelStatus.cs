using MTUnity.Utils;

/// <summary>
/// A level of one level group: the level to play and whether its last play was passed. The user's
/// own status (group Main) holds the next main level, saved under the user's "levelStatus".
/// </summary>
public class LevelStatus
{
    private readonly UserModel _user;
    private readonly LevelGroupType _groupType;

    public int Level { get; private set; }

    public bool IsLastPass { get; private set; }

    public LevelStatus(UserModel user, int level, LevelGroupType groupType)
    {
        _user = user;
        Level = level;
        _groupType = groupType;
    }

    public bool IsMainOrBonusLevel()
    {
        return _groupType == LevelGroupType.Main || _groupType == LevelGroupType.Bonus;
    }

    public bool IsBeachActivityLevel()
    {
        return _groupType == LevelGroupType.BeachActivity;
    }

    /// <summary>
    /// Moves the status to another level, not yet played.
    /// </summary>
    public void Reset(int level)
    {
        Level = level;
        IsLastPass = false;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("level", Level);
        json.Add("isLastPass", IsLastPass);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        if (json != null)
        {
            Level = json.GetInt("level", Level);
            IsLastPass = json.GetBool("isLastPass", IsLastPass);
        }
    }
}
