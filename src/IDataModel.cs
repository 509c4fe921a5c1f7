using MTUnity.Utils;

/// <summary>
/// A part of the user's save that UserModel holds and writes under its main key.
/// </summary>
public interface IDataModel
{
    void SetUserModel(UserModel user);

    MTJSONObject SerializeToJson(UserDataSerializeType type);

    void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type);

    void Reset();

    string GetMainKey();

    DataModelPriority GetPriority();

    void ChangeUID();
}
