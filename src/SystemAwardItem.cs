/// <summary>
/// An award the user gets: an item type, its sub type (a StartPropType, PropsType or
/// AutoStartPropType for those types, a skin name for Skin, an int otherwise) and a count.
/// </summary>
public class SystemAwardItem
{
    public SysteItemType type { get; set; }

    public object subType { get; private set; }

    public int num { get; set; }

    public SystemAwardItem(SysteItemType type, object subType, int num)
    {
        this.type = type;
        this.subType = subType;
        this.num = num;
    }

    public override string ToString()
    {
        return type + ":" + subType + "x" + num;
    }
}
