/// <summary>
/// A collectable placed on a board.
/// </summary>
public class CollectionConfig
{
    public CollectionType type;
}
