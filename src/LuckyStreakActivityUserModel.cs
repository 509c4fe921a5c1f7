/*
 * Stores the player's current and previous lucky-streak counts on top of the shared activity user
 * data, and round-trips both to JSON under their field names.
 */
using MTUnity;
using MTUnity.Utils;

public class LuckyStreakActivityUserModel : ActivityUserModel
{
    public int streakCount;
    public int lastStreakCount;

    public override void Reset()
    {
        base.Reset();

        streakCount = 0;
        lastStreakCount = 0;
    }

    public override MTJSONObject SerializeToJson()
    {
        MTJSONObject data = base.SerializeToJson();

        data.Add("streakCount", streakCount);
        data.Add("lastStreakCount", lastStreakCount);

        return data;
    }
    
    public override void DeserializeFromJson(MTJSONObject data)
    {
        // The base part is read even when data is null. After that, Reset sets both counts back to
        // zero.
        base.DeserializeFromJson(data);

        if (data != null)
        {
            // A key missing from saved data reads as 0, the same as a fresh model.
            streakCount = data.GetInt("streakCount", 0);
            lastStreakCount = data.GetInt("lastStreakCount", 0);
        }
        else
        {
            Reset();
        }
    }
}
