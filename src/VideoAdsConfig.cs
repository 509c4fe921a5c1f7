using MTUnity.Utils;

/// <summary>
/// Video ad settings (Data/VideoAdsConfig.json): the coins a watched task video gives.
/// </summary>
public class VideoAdsConfig
{
    private static VideoAdsConfig _current;

    public static VideoAdsConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new VideoAdsConfig();
            }
            return _current;
        }
    }

    public int taskCoinsReward { get; private set; }

    private VideoAdsConfig()
    {
        MTJSONObject json = GameData.Load("VideoAdsConfig");
        if (json != null)
        {
            taskCoinsReward = json.GetInt("taskCoinsReward", 0);
        }
    }
}
