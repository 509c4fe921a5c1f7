/// <summary>
/// The map's HUD in the normal environment status.
/// </summary>
public class MapUINormal : MapUIBase
{
    /// <summary>
    /// The level the map's play button starts: the one after the highest level passed.
    /// </summary>
    public static int GetPlayLevelID()
    {
        return GameManager.Instance.User.CurrMaxLevel + 1;
    }
}
