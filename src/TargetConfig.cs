/// <summary>
/// A level target: the kind of item to clear and its sub type within that kind.
/// </summary>
public class TargetConfig
{
    public ItemType type;
    public int subType;
}
