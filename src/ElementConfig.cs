/// <summary>
/// A cell's element and its colour.
/// </summary>
public class ElementConfig
{
    public ElementType type;
    public ElementColor color;
}
