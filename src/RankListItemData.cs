/// <summary>
/// One row of the balloon ranking: a racer's name, head icon, bomb score and place.
/// </summary>
public class RankListItemData {
    public string name = string.Empty;
    public string headIcon = string.Empty;
    public int score;
    public int rank = 1;
}
