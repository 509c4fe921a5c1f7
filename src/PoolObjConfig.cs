using System;
using MTUnity.Utils;

/// <summary>
/// One pooled object kind: the place and group it belongs to, the count configured for it and
/// the count the pool really keeps for the current scene.
/// </summary>
public class PoolObjConfig
{
    public string name;
    public PoolPlace place;
    public PoolGroup group;
    public int countConfig;
    public int countReal;

    /// <summary>
    /// The configs the pool manager's prefab holds (Data/PoolObjConfig.json: name, place, group,
    /// count).
    /// </summary>
    public static PoolObjConfig[] LoadAll()
    {
        MTJSONObject json = GameData.Load("PoolObjConfig");
        PoolObjConfig[] configs = new PoolObjConfig[json.count];
        for (int i = 0; i < configs.Length; i++)
        {
            PoolObjConfig config = new PoolObjConfig();
            config.name = json[i].GetString("name", string.Empty);
            config.place = (PoolPlace)Enum.Parse(typeof(PoolPlace), json[i].GetString("place", "None"));
            config.group = (PoolGroup)Enum.Parse(typeof(PoolGroup), json[i].GetString("group", "Default"));
            config.countConfig = json[i].GetInt("count", 0);
            configs[i] = config;
        }
        return configs;
    }
}
