/*
 * Turns two comma-separated id strings from a JSON config into arrays, which are empty when the
 * JSON, the key or the value is missing.
 */
using MTUnity.Utils;

/// <summary>
/// The characters and fun facts an event cutscene unlocks.
/// </summary>
public class EventConfigItem
{
    public string[] unlockCharactors { get; private set; }

    public string[] unlockFacts { get; private set; }

    public EventConfigItem(MTJSONObject json)
    {
        unlockCharactors = Split(json == null ? null : json.GetString("unlockCharactors", null));
        unlockFacts = Split(json == null ? null : json.GetString("unlockFacts", null));
    }

    private static string[] Split(string ids)
    {
        // Ids are not trimmed, so "a, b" yields "a" and " b".
        return string.IsNullOrEmpty(ids) ? new string[0] : ids.Split(',');
    }
}
