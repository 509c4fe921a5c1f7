/// <summary>
/// A cell's addition (ice layer, tiles, red carpet...).
/// </summary>
public class AdditionConfig
{
    public AdditionType type;
}
