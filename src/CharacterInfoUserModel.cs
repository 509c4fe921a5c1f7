using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// The map characters and fun facts the user has unlocked, saved under "characterInfo" as
/// { "charactors": "id,id", "funFacts": "id,id" }.
/// </summary>
public class CharacterInfoUserModel : IDataModel
{
    private UserModel _user;
    private List<string> _charactors = new List<string>();
    private List<string> _funFacts = new List<string>();

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    /// <summary>
    /// Adds the ids not yet unlocked; empty ids are skipped.
    /// </summary>
    public void UnlockCharactors(string[] charactorIds)
    {
        AddNew(_charactors, charactorIds);
    }

    public void UnlockFunFacts(string[] funFactIds)
    {
        AddNew(_funFacts, funFactIds);
    }

    private static void AddNew(List<string> unlocked, string[] ids)
    {
        if (ids == null)
        {
            return;
        }
        foreach (string id in ids)
        {
            if (!string.IsNullOrEmpty(id) && !unlocked.Contains(id))
            {
                unlocked.Add(id);
            }
        }
    }

    /// <summary>
    /// Lists are saved as comma-joined strings, as activity configs save theirs.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("charactors", string.Join(",", _charactors));
        json.Add("funFacts", string.Join(",", _funFacts));
        return json;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData == null)
        {
            return;
        }
        _charactors = Split(jsonData.GetString("charactors", string.Empty));
        _funFacts = Split(jsonData.GetString("funFacts", string.Empty));
    }

    private static List<string> Split(string ids)
    {
        List<string> result = new List<string>();
        AddNew(result, string.IsNullOrEmpty(ids) ? null : ids.Split(','));
        return result;
    }

    public void Reset()
    {
        _charactors = new List<string>();
        _funFacts = new List<string>();
    }

    public string GetMainKey()
    {
        return "characterInfo";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
    }
}
