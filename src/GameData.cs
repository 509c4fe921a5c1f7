using System;
using System.IO;
using MTUnity.Utils;

/// <summary>
/// Reads the game's data tables, shipped in Data/ beside the game assembly.
/// </summary>
public static class GameData
{
    public static MTJSONObject Load(string name)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Data", name + ".json");
        if (!File.Exists(path))
            return null;
        return MTJSON.Deserialize(File.ReadAllText(path), true);
    }
}
