/// <summary>
/// Which items the top bar shows: the energy (heart) counter and its buy button, the gold counter
/// and its buy button, and the star counter.
/// </summary>
public class UserInfoParams
{
    public bool showHeart { get; set; }
    public bool showHeartPlus { get; private set; }
    public bool showGold { get; set; }
    public bool showGoldPlus { get; private set; }
    public bool showStar { get; set; }

    /// <summary>
    /// One flag for all five items.
    /// </summary>
    public UserInfoParams(bool show) : this(show, show, show, show, show)
    {
    }

    public UserInfoParams(bool showHeart, bool showHeartPlus, bool showGold, bool showGoldPlus, bool showStar)
    {
        this.showHeart = showHeart;
        this.showHeartPlus = showHeartPlus;
        this.showGold = showGold;
        this.showGoldPlus = showGoldPlus;
        this.showStar = showStar;
    }
}
