using MTUnity.Utils;

/// <summary>
/// A data model of a part of the game outside this project: it keeps the data the save holds
/// under its main key and writes it back unchanged.
/// </summary>
public abstract class KeptDataModel : IDataModel
{
    private MTJSONObject _data = MTJSONObject.CreateDict();

    public abstract string GetMainKey();

    public void SetUserModel(UserModel user)
    {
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

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
    }
}
