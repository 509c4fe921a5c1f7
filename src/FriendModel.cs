using System;
using MTUnity.Utils;

/// <summary>
/// A friend of the user, read from the friend list the game server sends: { "id": "...",
/// "type": "MM" }. A default friend (from the game's default friend table) has type MM; a
/// Facebook friend has no type.
/// </summary>
public class FriendModel
{
    private readonly FriendType? _type;

    public string Id { get; private set; }

    public FriendModel(MTJSONObject json)
    {
        Id = json.GetString("id", string.Empty);
        FriendType type;
        if (Enum.TryParse(json.GetString("type", string.Empty), out type))
        {
            _type = type;
        }
    }

    public bool isFriendType(FriendType type)
    {
        return _type == type;
    }
}
