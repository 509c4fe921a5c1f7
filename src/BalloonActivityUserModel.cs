using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Saved state for the balloon event. Period 0 collects bombs toward the base chest, period 1 has
/// the base chest waiting, period 2 ranks the player's bombs against the NPCs of the player's
/// group, named by the server's robots. Bombs won in a level wait in bombCache until the map shows
/// them.
/// </summary>
public class BalloonActivityUserModel : ActivityUserModel {
    public int period;
    public int bombCount;
    public int bombCache;
    public bool hasGotBaseAwards;
    public bool hasGotRankAwards;
    /// <summary>
    /// The rank the ranking page last showed; 0 before it was ever shown.
    /// </summary>
    public int lastShownRank;
    public string playerGroup = string.Empty;
    public bool hasGotNPCHeadIconsAndNames;
    public List<RankListItemData> npcs = new List<RankListItemData>();
    public RankListItemData selfRankListItemData = new RankListItemData();

    /// <summary>
    /// Awards waiting to be shown; not saved, the controller rebuilds them.
    /// </summary>
    public List<SystemAwardItem> periodOneAwardsCache = new List<SystemAwardItem>();
    public List<SystemAwardItem> periodTwoAwardsCache = new List<SystemAwardItem>();

    /// <summary>
    /// Moves the bombs of the last level into the count and re-ranks.
    /// </summary>
    public void OnBombCountChanged() {
        bombCount += bombCache;
        bombCache = 0;
        RefreshRankList();
    }

    /// <summary>
    /// The player's rank is one more than the number of robots with more bombs; ties share a rank.
    /// </summary>
    public void RefreshRankList() {
        selfRankListItemData.score = bombCount;
        selfRankListItemData.rank = 1;
        foreach (RankListItemData npc in npcs) {
            if (npc.score > bombCount) {
                selfRankListItemData.rank++;
            }
        }
        foreach (RankListItemData npc in npcs) {
            npc.rank = bombCount > npc.score ? 2 : 1;
            foreach (RankListItemData other in npcs) {
                if (other.score > npc.score) {
                    npc.rank++;
                }
            }
        }
    }

    /// <summary>
    /// Gives the NPCs, in order, the "name" and "headIcon" of the server's robots; their scores stay.
    /// </summary>
    public void SetNPCHeadIconsAndNames(List<MTJSONObject> robots) {
        for (int i = 0; robots != null && i < robots.Count && i < npcs.Count; i++) {
            npcs[i].name = robots[i].GetString("name", string.Empty);
            npcs[i].headIcon = robots[i].GetString("headIcon", string.Empty);
        }
        hasGotNPCHeadIconsAndNames = true;
        RefreshRankList();
    }

    public override void Reset() {
        base.Reset();

        period = 0;
        bombCount = 0;
        bombCache = 0;
        hasGotBaseAwards = false;
        hasGotRankAwards = false;
        lastShownRank = 0;
        hasGotNPCHeadIconsAndNames = false;
        // A new balloon joins a random player group of the config, one NPC per score.
        List<int> scores = new List<int>();
        playerGroup = BalloonActivityConfig.Current.PickNpcGroup(scores);
        npcs = new List<RankListItemData>();
        foreach (int score in scores) {
            npcs.Add(new RankListItemData { score = score });
        }
        selfRankListItemData = new RankListItemData();
        periodOneAwardsCache = new List<SystemAwardItem>();
        periodTwoAwardsCache = new List<SystemAwardItem>();
    }

    public override MTJSONObject SerializeToJson() {
        MTJSONObject data = base.SerializeToJson();

        data.Add("period", period);
        data.Add("bombCount", bombCount);
        data.Add("bombCache", bombCache);
        data.Add("hasGotBaseAwards", hasGotBaseAwards);
        data.Add("hasGotRankAwards", hasGotRankAwards);
        data.Add("lastShownRank", lastShownRank);
        data.Add("playerGroup", playerGroup);
        data.Add("hasGotNPCHeadIconsAndNames", hasGotNPCHeadIconsAndNames);

        MTJSONObject npcList = MTJSONObject.CreateList();
        foreach (RankListItemData npc in npcs) {
            MTJSONObject npcData = MTJSONObject.CreateDict();
            npcData.Add("name", npc.name);
            npcData.Add("headIcon", npc.headIcon);
            npcData.Add("score", npc.score);
            npcList.Add(npcData);
        }
        data.Add("npcs", npcList);

        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data) {
        base.DeserializeFromJson(data);

        if (data != null) {
            period = data.GetInt("period", 0);
            bombCount = data.GetInt("bombCount", 0);
            bombCache = data.GetInt("bombCache", 0);
            hasGotBaseAwards = data.GetBool("hasGotBaseAwards", false);
            hasGotRankAwards = data.GetBool("hasGotRankAwards", false);
            lastShownRank = data.GetInt("lastShownRank", 0);
            playerGroup = data.GetString("playerGroup", string.Empty);
            hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames", false);

            npcs = new List<RankListItemData>();
            MTJSONObject npcList = data.Get("npcs");
            if (npcList != null && npcList.isList) {
                for (int i = 0; i < npcList.count; i++) {
                    RankListItemData npc = new RankListItemData();
                    npc.name = npcList[i].GetString("name", string.Empty);
                    npc.headIcon = npcList[i].GetString("headIcon", string.Empty);
                    npc.score = npcList[i].GetInt("score", 0);
                    npcs.Add(npc);
                }
            }
            periodOneAwardsCache = new List<SystemAwardItem>();
            periodTwoAwardsCache = new List<SystemAwardItem>();
            RefreshRankList();
        } else {
            Reset();
        }
    }
}
