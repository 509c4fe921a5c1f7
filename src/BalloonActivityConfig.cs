using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Balloon event settings (Data/BalloonActivityConfig.json): the bomb count that opens the base
/// chest, its awards, the awards per final rank and the player groups with their NPCs' scores.
/// </summary>
public class BalloonActivityConfig {
    private static BalloonActivityConfig _current;

    public static BalloonActivityConfig Current {
        get {
            if (_current == null) {
                _current = new BalloonActivityConfig();
            }
            return _current;
        }
    }

    public int baseAwardsGroupId { get; private set; }

    /// <summary>
    /// Bombs needed for the base chest.
    /// </summary>
    public int baseAwawrdBombCount { get; private set; }

    private MTJSONObject _baseAwards;
    /// <summary>
    /// Rows of { "maxRank", "awards" }, best ranks first.
    /// </summary>
    private MTJSONObject _rankAwards;
    /// <summary>
    /// Rows of { "id", "scores" }: a player group and its NPCs' bomb scores, comma-joined.
    /// </summary>
    private MTJSONObject _npcGroups;

    private BalloonActivityConfig() {
        MTJSONObject json = GameData.Load("BalloonActivityConfig");
        if (json == null) {
            return;
        }
        baseAwardsGroupId = json.GetInt("baseAwardsGroupId", 0);
        baseAwawrdBombCount = json.GetInt("baseAwardBombCount", 0);
        _baseAwards = json.Get("baseAwards");
        _rankAwards = json.Get("rankAwards");
        _npcGroups = json.Get("npcGroups");
    }

    /// <summary>
    /// Picks a random player group: its id, and its NPC scores added to scores; "" without groups.
    /// </summary>
    public string PickNpcGroup(List<int> scores) {
        if (_npcGroups == null || !_npcGroups.isList || _npcGroups.count == 0) {
            return string.Empty;
        }
        MTJSONObject group = _npcGroups[UnityEngine.Random.Range(0, _npcGroups.count)];
        foreach (string score in group.GetString("scores", string.Empty).Split(',')) {
            scores.Add(int.Parse(score));
        }
        return group.GetString("id", string.Empty);
    }

    /// <summary>
    /// A new list on every call; the controller clears its cache after granting.
    /// </summary>
    public List<SystemAwardItem> GetBaseAwards() {
        return AwardConfigUtil.ParseAwards(_baseAwards);
    }

    /// <summary>
    /// The awards of the first row whose maxRank is at or above rank; ranks past every row get the
    /// last row.
    /// </summary>
    public List<SystemAwardItem> GetRankAwards(int rank) {
        if (_rankAwards == null || !_rankAwards.isList || _rankAwards.count == 0) {
            return new List<SystemAwardItem>();
        }
        for (int i = 0; i < _rankAwards.count; i++) {
            if (rank <= _rankAwards[i].GetInt("maxRank", 0)) {
                return AwardConfigUtil.ParseAwards(_rankAwards[i].Get("awards"));
            }
        }
        return AwardConfigUtil.ParseAwards(_rankAwards[_rankAwards.count - 1].Get("awards"));
    }
}
