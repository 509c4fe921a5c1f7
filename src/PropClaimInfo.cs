/// <summary>
/// A newly unlocked prop to claim: its id, its type (1 start prop, 2 in-game prop) and the number
/// given.
/// </summary>
public class PropClaimInfo
{
    public readonly int id;
    public readonly int type;
    public readonly int num;

    public PropClaimInfo(int id, int type, int num)
    {
        this.id = id;
        this.type = type;
        this.num = num;
    }
}
