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

    public UserInfoParams(bool showHeart, bool showHeartPlus = false, bool showGold = false, bool showGoldPlus = false, bool showStar = false)
    {
        this.showHeart = showHeart;
        this.showHeartPlus = showHeartPlus;
        this.showGold = showGold;
        this.showGoldPlus = showGoldPlus;
        this.showStar = showStar;
    }
}
