/// <summary>
/// One computer racer of the toy car race. Its score follows the share of the event time that has
/// passed, toward a final score from its NPC group.
/// </summary>
public class ToyCarRacingNpcData
{
    public string headPicPath = string.Empty;
    public int score;
    public int rank;
}
