using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// The game's data tables by name (Data/&lt;name&gt;.json) and its level configs.
/// </summary>
public class GameConfig
{
    private static GameConfig _instance;
    public static GameConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameConfig();
            }
            return _instance;
        }
    }

    private readonly Dictionary<int, LevelConfig> _levels = new Dictionary<int, LevelConfig>();

    /// <summary>
    /// The asset bundle policy whose prefix the downloaded bundles carry; no A/B test runs here,
    /// so it is the default policy "d".
    /// </summary>
    public static string CurrABPolicy()
    {
        return "d";
    }

    /// <summary>
    /// The named table; an empty dict when the game ships no such table.
    /// </summary>
    public MTJSONObject GetConfig(string name)
    {
        MTJSONObject config = GameData.Load(name);
        if (config == null)
        {
            return MTJSONObject.CreateDict();
        }
        return config;
    }

    /// <summary>
    /// The level's config, one instance per level. Level tables belong to level play, which is
    /// outside this project, so a level starts without targets or seeds.
    /// </summary>
    public LevelConfig GetLevel(int level)
    {
        LevelConfig config;
        if (!_levels.TryGetValue(level, out config))
        {
            config = new LevelConfig();
            _levels[level] = config;
        }
        return config;
    }
}
