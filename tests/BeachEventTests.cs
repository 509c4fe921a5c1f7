/*
 * Drives the beach activity end to end on top of TestEnv. Server data with one Summer_Event_A
 * activity is injected, the game starts, and the main beach panel's OK button moves play onto the
 * beach map. Level then enters a level, reports a win, a loss or a leave through ActivityManager,
 * and returns to the map, while the tests read the user model's period, winCount and energyLeft
 * and the map UI. SetClock pins the test clock, so recovery timers and the event's end are reached
 * by moving the clock rather than by waiting. Two tests build a controller or model directly, with
 * no game running.
 */
using System.IO;
using MTUnity.Utils;
using UnityEngine;
using Xunit;

public class BeachEventTests : TestEnv
{
    /// <summary>
    /// Looked up on every access rather than cached, so it follows whatever model ActivityManager
    /// holds at that moment.
    /// </summary>
    private static BeachActivityUserModel Model { get { return ActivityManager.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A); } }
    private static BeachActivityMapUI MapUI { get { return BeachActivityMapUI.Instance; } }
    /// <summary>
    /// True while the entry button group under the UI root is active; the beach map hides it and
    /// the house map shows it.
    /// </summary>
    private static bool EntriesShown { get { return HopEnvController.Current.uiRoot.transform.Find("MapButtonEntryGroup").gameObject.activeSelf; } }

    private static void SetClock(long seconds)
    {
        TimeUtil.SetNowForTest(TimeUtil.FromUTCTimestamp(seconds));
    }

    private GameManager StartOnBeachMap()
    {
        // Freezes the test clock at the current real time first, so later SetClock offsets start
        // from a known base.
        SetClock(TimeUtil.GetUTCTimestamp());
        UseServerData("{\"activities\":[{\"activityID\":301,\"type\":\"Summer_Event_A\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":4320,\"task\":\"\"}]}");
        GameManager game = StartGame();
        RunFrames(20);
        // Confirming the main beach panel moves the game onto the beach map; the tests start from
        // there with the label at "1-1".
        BeachActivityMainUI.instance.OnOkBtnClocked();
        RunFrames(30);
        return game;
    }

    // Plays a level of the beach group (or of status): 1 won, 2 lost, 0 left without a move; home: the map is left at once.
    private static void Level(int result, LevelStatus status = null, bool home = false)
    {
        GameManager.Instance.GotoLevelScene(status ?? ActivityManager.Instance.GetLevelStatus(LevelGroupType.BeachActivity));
        ActivityManager.Instance.OnLevelStart();
        // A result of 2 makes neither call, so the level is only started and then abandoned, which
        // the shovel test counts as a loss.
        if (result == 1) ActivityManager.Instance.OnLevelWin();
        if (result == 0) ActivityManager.Instance.OnLevelLeaveWithoutMove();
        GameManager.Instance.GotoMapScene();
        if (home) MapUI.OnHomeBtnClocked();
        RunFrames(30);
    }

    private static void CloseGiftView()
    {
        // Clicks through up to five gift views, waiting 20 frames after each one, and stops as
        // soon as none is left.
        for (int i = 0; i < 5 && Object.FindObjectOfType<OpenGiftView>() != null; i++)
        {
            Object.FindObjectOfType<OpenGiftView>().OnMainContentClick(null);
            RunFrames(20);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ThreeWonLevelsGiveTheStageAwardsOnceAndTheEntryLeadsBack(bool homeBeforeTheGift)
    {
        GameManager game = StartOnBeachMap();
        Assert.Equal("1-1", MapUI.levelLabel.text);
        int cash = game.User.Cash;
        for (int i = 0; i < 3; i++)
        {
            Assert.NotNull(ActivityManager.Instance.GetLevelStatus(ActivityManager.Instance.GetLevelId(LevelGroupType.BeachActivity)));
            // With homeBeforeTheGift set, the third win leaves the map at once, so the stage award
            // is collected only after the entry leads back to the beach map.
            Level(1, null, homeBeforeTheGift && i == 2);
        }
        if (homeBeforeTheGift)
        {
            BeachActivityEntry.Instance.OnClick();
            RunFrames(30);
        }
        CloseGiftView();
        Assert.False(EntriesShown);
        // Three wins complete stage 0: period becomes 1 and the label moves from "1-1" to "2-1".
        Assert.Equal(1, Model.period);
        Assert.Equal("2-1", MapUI.levelLabel.text);

        MapUI.OnHomeBtnClocked();
        RunFrames(30);
        Assert.Equal(MapType.House, game.User.CurrentMap);
        Assert.False(MapUI.gameObject.activeSelf);
        Assert.True(EntriesShown);
        // In both theory cases the award adds exactly 50 cash, and the crab_red skin is checked
        // only in the saved user.json.
        Assert.Equal(cash + 50, game.User.Cash);
        game.SaveData();
        Assert.Contains("\"skins\":\"crab_red\"", File.ReadAllText(Path.Combine(DataPath, "user.json")));

        BeachActivityEntry.Instance.OnClick();
        RunFrames(30);
        Assert.Equal(MapType.BeachParty, game.User.CurrentMap);
        Assert.True(MapUI.gameObject.activeSelf);
        Assert.False(EntriesShown);
    }

    [Fact]
    public void ShovelsAreTakenRefundedAndRefilled()
    {
        GameManager game = StartOnBeachMap();
        // A main level won first leaves the beach shovels and win count untouched, at 3 and 0.
        Level(1, game.User.LevelStatus);
        Assert.Equal(new[] { 3, 0 }, new[] { Model.energyLeft, Model.winCount });
        int[] results = { 2, 1, 0, 2, 2 };
        int[] energy = { 2, 2, 2, 1, 0 };
        int[] wins = { 0, 1, 1, 1, 0 };
        // Trace: a loss spends a shovel (3 to 2); a win refunds it and counts (2, 1); a leave
        // without a move refunds it (2, 1); a loss spends one (1, 1); the last loss empties the
        // shovels and also drops winCount back to 0.
        for (int i = 0; i < results.Length; i++)
        {
            Level(results[i]);
            Assert.Equal(new[] { energy[i], wins[i] }, new[] { Model.energyLeft, Model.winCount });
        }
        Assert.Equal(9001, ActivityManager.Instance.GetLevelStatus(LevelGroupType.BeachActivity).Level);

        BeachActivityEnergyPropertyView view = Object.FindObjectOfType<BeachActivityEnergyPropertyView>();
        long start = Model.energyRecoverStartTime;
        // At 3000 seconds into recovery the label shows the 600 seconds left as "10:00"; at 3600
        // seconds the shovels are back to three.
        SetClock(start + 3000);
        RunFrames(1, 1f);
        Assert.Equal("10:00", view.label.text);
        SetClock(start + 3600);
        RunFrames(1, 1f);
        Assert.Equal("3", view.label.text);
    }

    [Theory]
    [InlineData(0, 3, 9004)]
    [InlineData(2, 3, 9009)]
    public void LevelIdAtAStagesEndLooksAhead(int period, int winCount, int level)
    {
        // Built without starting the game, so only period and winCount feed GetLevelId: three wins
        // give 9004 in period 0 and 9009 in period 2.
        BeachActivityController controller = new BeachActivityController();
        BeachActivityUserModel model = (BeachActivityUserModel)controller.GetUserModel();
        model.period = period;
        model.winCount = winCount;
        Assert.Equal(level, controller.GetLevelId());
    }

    [Fact]
    public void LastStageWonCompletesTheEventAndGoesHome()
    {
        GameManager game = StartOnBeachMap();
        // Period 2 with two wins sets up the last level; one more win completes the event, sends
        // the player home and marks the close cutscene as finished.
        Model.period = 2;
        Model.winCount = 2;
        Level(1);
        CloseGiftView();
        RunFrames(30);
        Assert.True(Model.isCompleted);
        Assert.Equal(MapType.House, game.User.CurrentMap);
        Assert.True(Model.isCloseCutsceneFinished);
    }

    [Fact]
    public void TimeUpClosesThePanelsThenTheAlertLeavesTheMap()
    {
        GameManager game = StartOnBeachMap();
        PopupPanelManager.Current.ShowBeachActivityStatusUI();
        PopupPanelManager.Current.ShowBeachActivityIntroUI();
        RunFrames(10);
        Assert.True(BeachActivityStatusUI.instance.IsShown() && BeachActivityIntroUI.instance.IsShown());
        // Moves the clock 4320 × 60 seconds past the last refresh, which matches the duration of
        // 4320 in the server data; the open status and intro panels must close before the alert
        // appears.
        SetClock(Model.lastRefreshTime + 4320 * 60);
        RunFrames(20);
        Assert.False(BeachActivityStatusUI.instance.IsShown() || BeachActivityIntroUI.instance.IsShown());
        PlainPopupBox alert = Object.FindObjectOfType<PlainPopupBox>();
        Assert.Equal("The Beach Party is over. Thanks for playing!", ((AlertInfo)alert.info).content);
        // The player stays on the beach map until the alert is confirmed.
        Assert.Equal(MapType.BeachParty, game.User.CurrentMap);

        alert.OnOK();
        RunFrames(30);
        Assert.Equal(MapType.House, game.User.CurrentMap);
    }

    [Fact]
    public void ModelKeepsAwardFlagsAndNullDataStartsAfresh()
    {
        BeachActivityUserModel model = new BeachActivityUserModel();
        // Reset gives a fresh model, and only stage 1's award flag is set before the JSON round
        // trip.
        model.Reset();
        model.SetGotPeriodAwards(1);
        BeachActivityUserModel loaded = new BeachActivityUserModel();
        loaded.DeserializeFromJson(model.SerializeToJson());
        Assert.Equal(new[] { false, true }, new[] { loaded.GetIsGotPeriodAwards(0), loaded.GetIsGotPeriodAwards(1) });
        // Null data resets the model instead of keeping old values: three shovels and no award
        // flags.
        loaded.DeserializeFromJson(null);
        Assert.Equal(3, loaded.energyLeft);
        Assert.False(loaded.GetIsGotPeriodAwards(1));
    }
}
