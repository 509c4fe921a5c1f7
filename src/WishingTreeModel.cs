/// <summary>
/// The user's wishing tree, which serves a part of the game outside this project.
/// </summary>
public class WishingTreeModel : KeptDataModel
{
    public override string GetMainKey()
    {
        return "wishingTree";
    }
}
