using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Toy car race settings (Data/ToyCarActivityConfig.json): the three personal award tiers, the
/// team award, and the NPC groups with each NPC's final score.
/// </summary>
public class ToyCarActivityConfig
{
    private static ToyCarActivityConfig _current;

    public static ToyCarActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new ToyCarActivityConfig();
            }
            return _current;
        }
    }

    /// <summary>
    /// Lowest score first.
    /// </summary>
    public List<ToyCarPersonalAwardConf> personalAwardConfs { get; private set; }

    private MTJSONObject _teamAwards;
    private readonly List<string> _npcGroupIds = new List<string>();
    private readonly Dictionary<string, List<int>> _npcGroupScores = new Dictionary<string, List<int>>();

    private ToyCarActivityConfig()
    {
        personalAwardConfs = new List<ToyCarPersonalAwardConf>();
        MTJSONObject json = GameData.Load("ToyCarActivityConfig");
        if (json == null)
        {
            return;
        }

        MTJSONObject personalAwards = json.Get("personalAwards");
        if (personalAwards != null && personalAwards.isList)
        {
            for (int i = 0; i < personalAwards.count; i++)
            {
                ToyCarPersonalAwardConf conf = new ToyCarPersonalAwardConf();
                conf.score = personalAwards[i].GetInt("score", 0);
                conf.awards = AwardConfigUtil.ParseAwards(personalAwards[i].Get("awards"));
                personalAwardConfs.Add(conf);
            }
        }

        _teamAwards = json.Get("teamAwards");

        MTJSONObject npcGroups = json.Get("npcGroups");
        if (npcGroups != null && npcGroups.isList)
        {
            for (int i = 0; i < npcGroups.count; i++)
            {
                string id = npcGroups[i].GetString("id", string.Empty);
                // Final scores are a comma-joined string, one per NPC.
                List<int> scores = new List<int>();
                string scoresStr = npcGroups[i].GetString("scores", string.Empty);
                if (!string.IsNullOrEmpty(scoresStr))
                {
                    foreach (string score in scoresStr.Split(','))
                    {
                        scores.Add(int.Parse(score.Trim()));
                    }
                }
                _npcGroupIds.Add(id);
                _npcGroupScores[id] = scores;
            }
        }
    }

    /// <summary>
    /// A new list on every call.
    /// </summary>
    public List<SystemAwardItem> GetTeamAwards()
    {
        return AwardConfigUtil.ParseAwards(_teamAwards);
    }

    public List<string> GetNpcGroupIds()
    {
        return new List<string>(_npcGroupIds);
    }

    /// <summary>
    /// The NPCs' scores at the end of the event, in NPC order; empty for an unknown group.
    /// </summary>
    public List<int> GetNpcFinalScores(string groupId)
    {
        List<int> scores;
        if (groupId != null && _npcGroupScores.TryGetValue(groupId, out scores))
        {
            return new List<int>(scores);
        }
        return new List<int>();
    }
}
