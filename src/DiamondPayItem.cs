using MTUnity.Utils;

/// <summary>
/// One purchasable gift or package. iapId is the store product id that purchase results carry.
/// Gifts of the daily sale have a Grade of 0 or more; other items have -1.
/// </summary>
public class DiamondPayItem
{
    public string iapId { get; private set; }

    /// <summary>
    /// Short key of the product, or the payment wall slot for an item built from the pricing SDK.
    /// </summary>
    public string iapKey { get; private set; }

    public string icon { get; private set; }

    public int Grade { get; private set; }

    /// <summary>
    /// Seconds the gift stays on offer.
    /// </summary>
    public int DurationTime { get; private set; }

    /// <summary>
    /// The gift is offered only while the player's coins are below this.
    /// </summary>
    public int ComeOutCoins { get; private set; }

    private long _intervalTime;

    public DiamondPayItem()
    {
        iapId = string.Empty;
        iapKey = string.Empty;
        icon = string.Empty;
        Grade = -1;
    }

    public DiamondPayItem(string slotName, SRIAP iap)
    {
        iapId = iap.iapId;
        iapKey = slotName;
        icon = iap.icon;
        Grade = iap.grade;
        DurationTime = iap.durationTime;
        ComeOutCoins = iap.comeOutCoins;
        _intervalTime = iap.intervalTime;
    }

    /// <summary>
    /// Seconds after this gift ends before the next gift may come.
    /// </summary>
    public long GetIntervalTime()
    {
        return _intervalTime;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject data = MTJSONObject.CreateDict();
        data.Add("iapId", iapId);
        data.Add("iapKey", iapKey);
        data.Add("icon", icon);
        data.Add("grade", Grade);
        data.Add("durationTime", DurationTime);
        data.Add("intervalTime", _intervalTime);
        data.Add("comeOutCoins", ComeOutCoins);
        return data;
    }

    /// <summary>
    /// Reads the keys SerializeToJson writes; the data table uses the same keys.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject data)
    {
        if (data == null)
        {
            return;
        }
        iapId = data.GetString("iapId", string.Empty);
        iapKey = data.GetString("iapKey", string.Empty);
        icon = data.GetString("icon", string.Empty);
        Grade = data.GetInt("grade", -1);
        DurationTime = data.GetInt("durationTime", 0);
        _intervalTime = data.GetLong("intervalTime", 0);
        ComeOutCoins = data.GetInt("comeOutCoins", 0);
    }
}
