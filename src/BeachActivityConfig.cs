using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Beach event settings (Data/BeachActivityConfig.json): the shovel recovery time and, for each of
/// the three stages, its level ids and awards.
/// </summary>
public class BeachActivityConfig
{
    private static BeachActivityConfig _current;

    public static BeachActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new BeachActivityConfig();
            }
            return _current;
        }
    }

    /// <summary>
    /// Seconds for the shovels to refill once they run out.
    /// </summary>
    public int energyRecoverSec { get; private set; }

    private readonly List<List<int>> _levels = new List<List<int>>();
    private readonly List<MTJSONObject> _awards = new List<MTJSONObject>();

    private BeachActivityConfig()
    {
        MTJSONObject json = GameData.Load("BeachActivityConfig");
        if (json == null)
        {
            return;
        }
        energyRecoverSec = json.GetInt("energyRecoverSec", 0);
        MTJSONObject periods = json.Get("periods");
        if (periods == null || !periods.isList)
        {
            return;
        }
        for (int i = 0; i < periods.count; i++)
        {
            // Level ids are a comma-joined string, as in the activity config's lists.
            List<int> levels = new List<int>();
            string levelIds = periods[i].GetString("levels", string.Empty);
            if (!string.IsNullOrEmpty(levelIds))
            {
                foreach (string id in levelIds.Split(','))
                {
                    levels.Add(int.Parse(id.Trim()));
                }
            }
            _levels.Add(levels);
            _awards.Add(periods[i].Get("awards"));
        }
    }

    /// <summary>
    /// The stage's level ids in play order; empty for a stage the table lacks.
    /// </summary>
    public List<int> GetLevels(int period)
    {
        if (period < 0 || period >= _levels.Count)
        {
            return new List<int>();
        }
        return new List<int>(_levels[period]);
    }

    /// <summary>
    /// A new list of the stage's awards on every call.
    /// </summary>
    public List<SystemAwardItem> GetAwards(int period)
    {
        if (period < 0 || period >= _awards.Count)
        {
            return new List<SystemAwardItem>();
        }
        return AwardConfigUtil.ParseAwards(_awards[period]);
    }
}
