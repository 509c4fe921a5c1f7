using MTUnity.Utils;

/// <summary>
/// Game-wide numbers from Data/CommonConfig.json: the game version and when the daily coin
/// promotion first and later comes out (level, days since install, coins below which it shows).
/// </summary>
public static class CommonConfig
{
    private static MTJSONObject _data;

    private static MTJSONObject Data
    {
        get
        {
            if (_data == null)
            {
                _data = GameData.Load("CommonConfig") ?? MTJSONObject.CreateDict();
            }
            return _data;
        }
    }

    public static int GameVersion
    {
        get { return Data.GetInt("GameVersion", 0); }
    }

    public static int FirstPromotionComeOutLevel
    {
        get { return Data.GetInt("FirstPromotionComeOutLevel", 0); }
    }

    public static int FirstPromotionComeOutDay
    {
        get { return Data.GetInt("FirstPromotionComeOutDay", 0); }
    }

    public static int FirstPromotionComeOutCoins
    {
        get { return Data.GetInt("FirstPromotionComeOutCoins", 0); }
    }

    public static int OtherPromotionComeOutDay
    {
        get { return Data.GetInt("OtherPromotionComeOutDay", 0); }
    }

    public static int OtherPromotionComeOutCoins
    {
        get { return Data.GetInt("OtherPromotionComeOutCoins", 0); }
    }
}
