using System.Collections.Generic;
using MTUnity.Utils;

public class ActivityUserDataModel : IDataModel {
    private UserModel _user;

    public MTJSONObject Data { get; set; }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    /// <summary>
    /// 序列化数据所有活动的数据
    /// </summary>
    /// <returns></returns>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        // Local serialization writes each live controller's progress into Data under its config Id
        // string. Entries for activities without a controller stay in Data, so their isClosed flag
        // survives. Other serialize types get an empty dictionary.
        if (type == UserDataSerializeType.Local)
        {
            foreach (KeyValuePair<ActivityType, IActivityController> item in ActivityManager.Instance.Controllers)
            {
                if (item.Value != null)
                {
                    MTJSONObject jsonData = item.Value.GetUserModel().SerializeToJson();
                    //Activity id must not be less than 0, can just be converted to string as a key.
                    Data.Add(item.Value.GetConfig().Id.ToString(), jsonData);
                }
            }
            return Data;
        }
        return MTJSONObject.CreateDict();
    }

    /// <summary>
    /// 根据反序列化数据创建活动数据
    /// </summary>
    /// <param name="jsonData"></param>
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        // Non-local data is ignored, so Data keeps its previous value.
        if (type == UserDataDeserializeType.Local)
        {
            Data = jsonData;
        }
    }

    public void Reset()
    {
        if (_user != null && _user.CurrUser)
            Data = MTJSONObject.CreateDict(); // do not use Clear() method, otherwise the Data instance will be shared by other var.
    }

    public string GetMainKey()
    {
        return "activityData";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
        
    }

    /// <summary>
    /// Looks up saved progress by activity ID in string form, the same key that SerializeToJson
    /// writes.
    /// </summary>
    public MTJSONObject GetActivityData(string activityId)
    {
        return Data.Get(activityId);
    }
}
