using MTUnity.Utils;

/// <summary>
/// Saved state for the find-ducks event: ducks found (ducksCount), ducks won in levels and not yet
/// counted (ducksCache), today's ducks and the awards already taken.
/// </summary>
public class FindDucksActivityUserModel : ActivityUserModel
{
    public int ducksCount;
    public int ducksCache;
    public int ducksCountOneDay;
    public int awardReceivedCount;
    public bool hasAlertedMaxDuckCount;
    public bool isOncePlayedLevel;
    /// <summary>
    /// UTC seconds of the last day's duck placement on the map.
    /// </summary>
    public long lastPutDucksTime;

    public FindDucksActivityUserModel()
    {
    }

    public override void Reset()
    {
        base.Reset();

        ducksCount = 0;
        ducksCache = 0;
        ducksCountOneDay = 0;
        awardReceivedCount = 0;
        hasAlertedMaxDuckCount = false;
        isOncePlayedLevel = false;
        lastPutDucksTime = 0;
    }

    public override MTJSONObject SerializeToJson()
    {
        MTJSONObject data = base.SerializeToJson();

        data.Add("ducksCount", ducksCount);
        data.Add("ducksCache", ducksCache);
        data.Add("ducksCountOneDay", ducksCountOneDay);
        data.Add("awardReceivedCount", awardReceivedCount);
        data.Add("hasAlertedMaxDuckCount", hasAlertedMaxDuckCount);
        data.Add("isOncePlayedLevel", isOncePlayedLevel);
        data.Add("lastPutDucksTime", lastPutDucksTime);

        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            ducksCount = data.GetInt("ducksCount", 0);
            ducksCache = data.GetInt("ducksCache", 0);
            ducksCountOneDay = data.GetInt("ducksCountOneDay", 0);
            awardReceivedCount = data.GetInt("awardReceivedCount", 0);
            hasAlertedMaxDuckCount = data.GetBool("hasAlertedMaxDuckCount", false);
            isOncePlayedLevel = data.GetBool("isOncePlayedLevel", false);
            lastPutDucksTime = data.GetLong("lastPutDucksTime", 0L);
        }
        else
        {
            Reset();
        }
    }
}
