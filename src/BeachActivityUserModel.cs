/*
 * Per-user state for the beach activity, added on top of ActivityUserModel. It holds the current
 * period, win counts, energy and its recovery start time, cutscene flags, and per-period
 * reward-claimed flags. The energyLeft setter publishes each change through ModelBinder under
 * "BeachActivity.energyCount", which the energy view listens to. Serialization uses flat keys,
 * with the period flags stored as "isGotPeriodAwards" followed by the index. Deserializing null
 * falls back to Reset, which starts with full energy.
 */
using MTUnity.Utils;
using MTUnity;

public class BeachActivityUserModel : ActivityUserModel
{
    public int period;
    public int winCount;
    public int lastWinCount;
    private int _energyLeft;
    /// <summary>
    /// This stays null until Reset, DeserializeFromJson or a set call allocates it.
    /// GetIsGotPeriodAwards reads it directly, so one of those must run first.
    /// </summary>
    private bool[] _isGotPeriodAwards;

    public long energyRecoverStartTime;

    public int lastLevelShowVideoTutorial = -1;

    public bool isBeachSceneOpenCutsceneTriggered;
    public bool isBeachSceneOpenCutsceneFinished;
    public bool isP0CompleteCutsceneFinished;
    public bool isP1CompleteCutsceneFinished;
    public bool isP2CompleteCutsceneFinished;
    public bool isP0CompleteCutscene2Finished;
    public bool isP1CompleteCutscene2Finished;
    public bool isP2CompleteCutscene2Finished;

    public long lastAutoShowMainUITime;
    public int lastLevelWinCutsceneIndex = -1;

    public int energyLeft
    {
        get
        {
            return _energyLeft;
        }
        // Every assignment raises the change notification, even when the value is unchanged. This
        // includes assignments made by Reset and DeserializeFromJson.
        set
        {
            _energyLeft = value;
            ModelBinder.OnPropChanged("BeachActivity.energyCount", _energyLeft, 0f);
        }
    }

    public bool GetIsGotPeriodAwards(int period)
    {
        // Valid periods run from 0 to PERIOD_AMOUNT - 1.
        return _isGotPeriodAwards[period];
    }

    public void SetGotPeriodAwards(int period)
    {
        SetIsGotPeriodAwards(period, true);
    }

    void SetIsGotPeriodAwards(int period, bool value)
    {
        // Allocates the array lazily, so setting a flag works even before Reset.
        if (_isGotPeriodAwards == null)
        {
            _isGotPeriodAwards = new bool[BeachActivityController.PERIOD_AMOUNT];
        }
        _isGotPeriodAwards[period] = value;
    }

    public override void Reset()
    {
        base.Reset();

        period = 0;
        winCount = 0;
        lastWinCount = 0;
        
        // Goes through the property, so bound views see the refilled energy immediately.
        energyLeft = BeachActivityController.MAX_ENERGY_COUNT;
        energyRecoverStartTime = 0;
        lastLevelShowVideoTutorial = -1;

        isBeachSceneOpenCutsceneTriggered = false;
        isBeachSceneOpenCutsceneFinished = false;
        isP0CompleteCutsceneFinished = false;
        isP1CompleteCutsceneFinished = false;
        isP2CompleteCutsceneFinished = false;
        isP0CompleteCutscene2Finished = false;
        isP1CompleteCutscene2Finished = false;
        isP2CompleteCutscene2Finished = false;

        lastAutoShowMainUITime = 0;
        lastLevelWinCutsceneIndex = -1;

        _isGotPeriodAwards = new bool[BeachActivityController.PERIOD_AMOUNT];
    }

    public override MTJSONObject SerializeToJson()
    {
        MTJSONObject data = base.SerializeToJson();

        data.Add("period", period);
        data.Add("winCount", winCount);
        data.Add("lastWinCount", lastWinCount);
        data.Add("energyLeft", energyLeft);
        data.Add("energyRecoverStartTime", energyRecoverStartTime);
        data.Add("lastLevelShowVideoTutorial", lastLevelShowVideoTutorial);

        data.Add("isBeachSceneOpenCutsceneTriggered", isBeachSceneOpenCutsceneTriggered);
        data.Add("isBeachSceneOpenCutsceneFinished", isBeachSceneOpenCutsceneFinished);
        data.Add("isP0CompleteCutsceneFinished", isP0CompleteCutsceneFinished);
        data.Add("isP1CompleteCutsceneFinished", isP1CompleteCutsceneFinished);
        data.Add("isP2CompleteCutsceneFinished", isP2CompleteCutsceneFinished);
        data.Add("isP0CompleteCutscene2Finished", isP0CompleteCutscene2Finished);
        data.Add("isP1CompleteCutscene2Finished", isP1CompleteCutscene2Finished);
        data.Add("isP2CompleteCutscene2Finished", isP2CompleteCutscene2Finished);
        data.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
        data.Add("lastLevelWinCutsceneIndex", lastLevelWinCutsceneIndex);

        // Flags are written only when the array exists. Keys that are absent read back as false.
        if (_isGotPeriodAwards != null)
        {
            for (int i = 0; i < BeachActivityController.PERIOD_AMOUNT; ++i)
            {
                data.Add("isGotPeriodAwards" + i, _isGotPeriodAwards[i]);
            }
        }

        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            period = data.GetInt("period", 0);
            winCount = data.GetInt("winCount", 0);
            lastWinCount = data.GetInt("lastWinCount", 0);
            // Assigned through the property, so a load also notifies any bound energy views.
            energyLeft = data.GetInt("energyLeft", 0);
            energyRecoverStartTime = data.GetLong("energyRecoverStartTime", 0L);
            lastLevelShowVideoTutorial = data.GetInt("lastLevelShowVideoTutorial", 0);
            isBeachSceneOpenCutsceneTriggered = data.GetBool("isBeachSceneOpenCutsceneTriggered", false);
            isBeachSceneOpenCutsceneFinished = data.GetBool("isBeachSceneOpenCutsceneFinished", false);
            isP0CompleteCutsceneFinished = data.GetBool("isP0CompleteCutsceneFinished", false);
            isP1CompleteCutsceneFinished = data.GetBool("isP1CompleteCutsceneFinished", false);
            isP2CompleteCutsceneFinished = data.GetBool("isP2CompleteCutsceneFinished", false);
            isP0CompleteCutscene2Finished = data.GetBool("isP0CompleteCutscene2Finished", false);
            isP1CompleteCutscene2Finished = data.GetBool("isP1CompleteCutscene2Finished", false);
            isP2CompleteCutscene2Finished = data.GetBool("isP2CompleteCutscene2Finished", false);
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0L);
            lastLevelWinCutsceneIndex = data.GetInt("lastLevelWinCutsceneIndex", 0);

            // SetIsGotPeriodAwards allocates the array when needed, so after any non-null load
            // every period has a flag.
            for (int i = 0; i < BeachActivityController.PERIOD_AMOUNT; ++i)
            {
                SetIsGotPeriodAwards(i, data.GetBool("isGotPeriodAwards" + i, false));
            }
        }
        else
        {
            // Runs after base.DeserializeFromJson(null) and restores every field here to its
            // starting value.
            Reset();
        }
    }
}
