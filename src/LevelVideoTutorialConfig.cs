/*
 * Reads the "LevelVideoTutorialConfig" game data once, on first use of Current, into a map from
 * level id to its description key and forced show time. GetItem looks a level up in that map.
 */
using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// The video tutorials shown before levels that introduce an obstacle, by level id
/// (Data/LevelVideoTutorialConfig.json).
/// </summary>
public class LevelVideoTutorialConfig
{
    public class Item
    {
        public int id;
        public string descriptionKey;
        public double videoForceShowTime;
    }

    private static LevelVideoTutorialConfig _current;
    public static LevelVideoTutorialConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new LevelVideoTutorialConfig();
            }
            return _current;
        }
    }

    private readonly Dictionary<int, Item> _items = new Dictionary<int, Item>();

    private LevelVideoTutorialConfig()
    {
        MTJSONObject json = GameData.Load("LevelVideoTutorialConfig");
        // Data that is missing or not a JSON list leaves the map empty, so GetItem returns null
        // for every id.
        if (json == null || !json.isList)
        {
            return;
        }
        for (int i = 0; i < json.count; i++)
        {
            MTJSONObject row = json[i];
            Item item = new Item();
            item.id = row.GetInt("id", 0);
            item.descriptionKey = row.GetString("descriptionKey", string.Empty);
            item.videoForceShowTime = row.GetDouble("videoForceShowTime", 0d);
            // A row without an id is stored under 0, and a later row with the same id replaces the
            // earlier one.
            _items[item.id] = item;
        }
    }

    public Item GetItem(int id)
    {
        Item item;
        if (_items.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }
}
