/// <summary>
/// A gift product as the pricing SDK's settings describe it. DiamondPayItem is built from one.
/// </summary>
public class SRIAP
{
    public string iapId;
    public string icon;
    public int grade;
    /// <summary>
    /// Seconds the gift stays on offer.
    /// </summary>
    public int durationTime;
    /// <summary>
    /// Seconds after the gift ends before the next one may come.
    /// </summary>
    public long intervalTime;
    /// <summary>
    /// The gift is offered only while the player's coins are below this.
    /// </summary>
    public int comeOutCoins;
}
