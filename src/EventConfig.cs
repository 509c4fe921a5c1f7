using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// What an event cutscene unlocks, by cutscene name, from Data/EventConfig.json:
/// { "&lt;cutscene name&gt;": { "unlockCharactors": "id,id", "unlockFacts": "id,id" } }.
/// </summary>
public class EventConfig
{
    private static EventConfig _current;
    public static EventConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new EventConfig();
            }
            return _current;
        }
    }

    private readonly Dictionary<string, EventConfigItem> _items = new Dictionary<string, EventConfigItem>();

    private EventConfig()
    {
        MTJSONObject json = GameData.Load("EventConfig");
        if (json == null || !json.isDict)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> kv in json.dict)
        {
            _items[kv.Key] = new EventConfigItem(kv.Value);
        }
    }

    /// <summary>
    /// An event without a row unlocks nothing.
    /// </summary>
    public EventConfigItem GetConfigItem(string name)
    {
        EventConfigItem item;
        if (name != null && _items.TryGetValue(name, out item))
        {
            return item;
        }
        return new EventConfigItem(null);
    }
}
