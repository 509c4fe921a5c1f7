/// <summary>
/// A prop pack sold for coins: type is SysteItemType.StartProp or Prop as an int, id the
/// StartPropType or PropsType value.
/// </summary>
public class PropItem
{
    public int type;
    public int id;
    public int num;
    public int price;
}
