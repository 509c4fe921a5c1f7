using MTUnity.Utils;

/// <summary>
/// The stars the user holds, saved as { "base": stars } under the user's "starInfo".
/// </summary>
public class StarInfo
{
    public int Star { get; private set; }

    public void Add(int num)
    {
        Star += num;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("base", Star);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        if (json != null)
        {
            Star = json.GetInt("base", Star);
        }
    }
}
