using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Per-map settings from Data/MapConfig.json, keyed by MapType name: where the toy car race
/// stands (CarRacingMapPos, a map object's path) and which map object it hides
/// (CarRacingHideMapGO). An empty value means none.
/// </summary>
public class MapConfig
{
    private static MapConfig _current;
    public static MapConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new MapConfig();
            }
            return _current;
        }
    }

    public Dictionary<string, string> CarRacingMapPos { get; private set; }

    public Dictionary<string, string> CarRacingHideMapGO { get; private set; }

    private MapConfig()
    {
        MTJSONObject json = GameData.Load("MapConfig");
        CarRacingMapPos = ReadMap(json, "CarRacingMapPos");
        CarRacingHideMapGO = ReadMap(json, "CarRacingHideMapGO");
    }

    private static Dictionary<string, string> ReadMap(MTJSONObject json, string key)
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        MTJSONObject values = json == null ? null : json.Get(key);
        if (values != null && values.isDict)
        {
            foreach (string name in values.dict.Keys)
            {
                map[name] = values.GetString(name, string.Empty);
            }
        }
        return map;
    }
}
