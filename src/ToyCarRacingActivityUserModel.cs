using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Saved state for the toy car race: the chosen car, the red pillow score, the NPC racers and which
/// awards were reached (awardsGotLog 0..2 the personal tiers, 3 the team award).
/// </summary>
public class ToyCarRacingActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// Values of awardsGotLog: not reached, reached but not granted, granted.
    /// </summary>
    public static class GotLogStatus
    {
        public const int NoGot = 0;
        public const int Got = 1;
        public const int GotFinished = 2;
    }

    public const int AWARD_LOG_COUNT = 4;

    /// <summary>
    /// 0 before a car is chosen, 1 while racing.
    /// </summary>
    public int period;
    /// <summary>
    /// The chosen car, 1 to 5; 0 before choosing.
    /// </summary>
    public int carId;
    public int score;
    /// <summary>
    /// The player's place among the player and the NPCs, as of the last RefreshNPCs.
    /// </summary>
    public int rank = 1;
    public int teamSelectCount;
    public int lastDayPassedLevelCount;
    public bool isMainUIRaceStarted;
    public int lastMainUIShowScore;
    public string playerGroupId = string.Empty;

    public int[] awardsGotLog = new int[AWARD_LOG_COUNT];
    public List<ToyCarRacingNpcData> npcs = new List<ToyCarRacingNpcData>();

    public List<ToyCarPersonalAwardConf> personalAwardConfs
    {
        get { return ToyCarActivityConfig.Current.personalAwardConfs; }
    }

    /// <summary>
    /// Moves each NPC's score toward its group's final score by the share of the event time that
    /// has passed (all of it once time is up), then ranks the player and the NPCs by score; equal
    /// scores share a rank. Scores never go down.
    /// </summary>
    public void RefreshNPCs()
    {
        double progress = 0;
        if (startTime > 0)
        {
            double passed = System.Math.Max(0, lastRefreshTime - startTime);
            double total = passed + System.Math.Max(0, timeLeft);
            progress = total > 0 ? passed / total : 1;
        }

        List<int> finalScores = ToyCarActivityConfig.Current.GetNpcFinalScores(playerGroupId);
        for (int i = 0; i < npcs.Count; ++i)
        {
            int finalScore = i < finalScores.Count ? finalScores[i] : 0;
            npcs[i].score = System.Math.Max(npcs[i].score, (int)(finalScore * progress));
        }

        rank = 1;
        foreach (ToyCarRacingNpcData npc in npcs)
        {
            if (npc.score > score)
            {
                rank++;
            }
        }
        foreach (ToyCarRacingNpcData npc in npcs)
        {
            npc.rank = score > npc.score ? 2 : 1;
            foreach (ToyCarRacingNpcData other in npcs)
            {
                if (other.score > npc.score)
                {
                    npc.rank++;
                }
            }
        }
    }

    /// <summary>
    /// Marks every personal tier whose score is reached and that is still NoGot as Got.
    /// </summary>
    public void UpdatePersonalAwardsLog()
    {
        List<ToyCarPersonalAwardConf> confs = personalAwardConfs;
        for (int i = 0; i < confs.Count && i < 3; ++i)
        {
            if (awardsGotLog[i] == GotLogStatus.NoGot && score >= confs[i].score)
            {
                awardsGotLog[i] = GotLogStatus.Got;
            }
        }
    }

    /// <summary>
    /// The team award is reached when the player raced (chose a car) and finished first.
    /// </summary>
    public void UpdateTeamAwardLog()
    {
        if (awardsGotLog[3] == GotLogStatus.NoGot && carId > 0 && rank == 1)
        {
            awardsGotLog[3] = GotLogStatus.Got;
        }
    }

    /// <summary>
    /// A fresh race joins a random NPC group with NPC_COUNT racers at score 0.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        period = 0;
        carId = 0;
        score = 0;
        rank = 1;
        teamSelectCount = 0;
        lastDayPassedLevelCount = 0;
        isMainUIRaceStarted = false;
        lastMainUIShowScore = 0;
        awardsGotLog = new int[AWARD_LOG_COUNT];

        List<string> groupIds = ToyCarActivityConfig.Current.GetNpcGroupIds();
        playerGroupId = groupIds.Count > 0 ? groupIds[UnityEngine.Random.Range(0, groupIds.Count)] : string.Empty;
        npcs = new List<ToyCarRacingNpcData>();
        for (int i = 0; i < ToyCarRacingActivityController.NPC_COUNT; ++i)
        {
            npcs.Add(new ToyCarRacingNpcData());
        }
    }

    public override MTJSONObject SerializeToJson()
    {
        MTJSONObject data = base.SerializeToJson();

        data.Add("period", period);
        data.Add("carId", carId);
        data.Add("score", score);
        data.Add("rank", rank);
        data.Add("teamSelectCount", teamSelectCount);
        data.Add("lastDayPassedLevelCount", lastDayPassedLevelCount);
        data.Add("isMainUIRaceStarted", isMainUIRaceStarted);
        data.Add("lastMainUIShowScore", lastMainUIShowScore);
        data.Add("playerGroupId", playerGroupId);
        for (int i = 0; i < AWARD_LOG_COUNT; ++i)
        {
            data.Add("awardsGotLog" + i, awardsGotLog[i]);
        }

        MTJSONObject npcList = MTJSONObject.CreateList();
        foreach (ToyCarRacingNpcData npc in npcs)
        {
            MTJSONObject npcData = MTJSONObject.CreateDict();
            npcData.Add("headPicPath", npc.headPicPath);
            npcData.Add("score", npc.score);
            npcData.Add("rank", npc.rank);
            npcList.Add(npcData);
        }
        data.Add("npcs", npcList);

        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            period = data.GetInt("period", 0);
            carId = data.GetInt("carId", 0);
            score = data.GetInt("score", 0);
            rank = data.GetInt("rank", 1);
            teamSelectCount = data.GetInt("teamSelectCount", 0);
            lastDayPassedLevelCount = data.GetInt("lastDayPassedLevelCount", 0);
            isMainUIRaceStarted = data.GetBool("isMainUIRaceStarted", false);
            lastMainUIShowScore = data.GetInt("lastMainUIShowScore", 0);
            playerGroupId = data.GetString("playerGroupId", string.Empty);
            awardsGotLog = new int[AWARD_LOG_COUNT];
            for (int i = 0; i < AWARD_LOG_COUNT; ++i)
            {
                awardsGotLog[i] = data.GetInt("awardsGotLog" + i, GotLogStatus.NoGot);
            }

            npcs = new List<ToyCarRacingNpcData>();
            MTJSONObject npcList = data.Get("npcs");
            if (npcList != null && npcList.isList)
            {
                for (int i = 0; i < npcList.count; ++i)
                {
                    ToyCarRacingNpcData npc = new ToyCarRacingNpcData();
                    npc.headPicPath = npcList[i].GetString("headPicPath", string.Empty);
                    npc.score = npcList[i].GetInt("score", 0);
                    npc.rank = npcList[i].GetInt("rank", 0);
                    npcs.Add(npc);
                }
            }
            // Saved data without racers gets a full set at score 0.
            while (npcs.Count < ToyCarRacingActivityController.NPC_COUNT)
            {
                npcs.Add(new ToyCarRacingNpcData());
            }
        }
        else
        {
            Reset();
        }
    }
}
