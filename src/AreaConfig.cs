/*
 * Builds once, on first use of Current, a map from map name to AreaItem read from the AreaConfig
 * data table, each entry parsing its own entrance object.
 */
using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// The map entrances by map name, from Data/AreaConfig.json:
/// { "mapEntrance": { "&lt;MapType name&gt;": { "activeTask": "&lt;task id or empty&gt;" } } }.
/// </summary>
public class AreaConfig
{
    private static AreaConfig _current;
    public static AreaConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new AreaConfig();
            }
            return _current;
        }
    }

    public Dictionary<string, AreaItem> mapEntrance { get; private set; }

    private AreaConfig()
    {
        mapEntrance = new Dictionary<string, AreaItem>();
        MTJSONObject json = GameData.Load("AreaConfig");
        MTJSONObject entrances = json == null ? null : json.Get("mapEntrance");
        // A missing table or a mapEntrance that is not an object leaves the map empty rather than
        // failing, so every lookup by map name misses.
        if (entrances == null || !entrances.isDict)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> kv in entrances.dict)
        {
            mapEntrance[kv.Key] = new AreaItem(kv.Key, kv.Value);
        }
    }
}
