using MTUnity.Utils;

/// <summary>
/// The user's daily count of passed levels, which serves a part of the game outside this project. It keeps
/// the data the save holds under "dailyPassLevelCount" and writes it back unchanged.
/// </summary>
public class DailyPassLevelCountUserModel : IDataModel
{
    private UserModel _user;
    private MTJSONObject _data = MTJSONObject.CreateDict();

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        return _data;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData != null)
        {
            _data = jsonData;
        }
    }

    public void Reset()
    {
        _data = MTJSONObject.CreateDict();
    }

    public string GetMainKey()
    {
        return "dailyPassLevelCount";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
    }
}
