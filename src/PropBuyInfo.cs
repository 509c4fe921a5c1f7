/// <summary>
/// What the prop buy panel sells: type is SysteItemType.StartProp or Prop as an int, id the
/// StartPropType or PropsType value.
/// </summary>
public class PropBuyInfo
{
    public int type;
    public int id;

    public string DebugLog()
    {
        return "PropBuyInfo type = " + type + ", id = " + id;
    }
}
