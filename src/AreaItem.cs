using MTUnity.Utils;

/// <summary>
/// A map's entrance: the map opens once its activeTask has become active for the user; a map
/// without one is open from the start.
/// </summary>
public class AreaItem
{
    public string MapType { get; private set; }

    public string activeTask { get; private set; }

    public AreaItem(string mapType, MTJSONObject json)
    {
        MapType = mapType;
        activeTask = json == null ? string.Empty : json.GetString("activeTask", string.Empty);
    }

    public bool IsActive(UserModel user)
    {
        if (string.IsNullOrEmpty(activeTask))
        {
            return true;
        }
        return user != null && user.GetTaskInfo(activeTask).Status != TaskStatus.Unactive;
    }

    /// <summary>
    /// Map art is not downloaded here, so no asset is ever missing.
    /// </summary>
    public bool HasUnlockMissingAsset()
    {
        return false;
    }
}
