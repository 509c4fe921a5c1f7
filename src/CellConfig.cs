/*
 * Turns a cell's JSON into typed parts: each of the addition, element and obstacle keys, when it
 * holds a dict, yields a config whose enum fields are cast from its integers.
 */
using MTUnity.Utils;

/// <summary>
/// One board cell: what lies under (addition), in (element) and over (obstacle) it; each may be
/// null.
/// </summary>
public class CellConfig
{
    public AdditionConfig addition;
    public ElementConfig element;
    public ObstacleConfig obstacle;

    public CellConfig()
    {
    }

    public CellConfig(MTJSONObject json)
    {
        MTJSONObject part = Part(json, "addition");
        if (part != null)
        {
            addition = new AdditionConfig();
            // A dict without "type" still creates the part, with its type cast from 0.
            addition.type = (AdditionType)part.GetInt("type", 0);
        }
        part = Part(json, "element");
        if (part != null)
        {
            element = new ElementConfig();
            element.type = (ElementType)part.GetInt("type", 0);
            element.color = (ElementColor)part.GetInt("color", 0);
        }
        part = Part(json, "obstacle");
        if (part != null)
        {
            obstacle = new ObstacleConfig();
            obstacle.type = (ObstacleType)part.GetInt("type", 0);
        }
    }

    private static MTJSONObject Part(MTJSONObject json, string key)
    {
        if (json == null || json.dict == null || !json.dict.ContainsKey(key))
        {
            return null;
        }
        MTJSONObject part = json.dict[key];
        // A key whose value is a list or number counts as absent, so {"element": 3} leaves element
        // null instead of failing.
        return part != null && part.isDict ? part : null;
    }
}
