/*
 * Tests the piggy-bank activity. The server lists it, and user.json is written before start to
 * seed the saved money under activity 102. Start returns the controller after the box has
 * auto-shown on the map. Box returns null unless a box object is active in the hierarchy, so a
 * close can be confirmed. The tests cover level coins filling the pot, the thresholds between
 * states, the Buy and confirm flow, the map entry, and a restart after the event closes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PiggyBankTests : TestEnv
{
    private readonly List<string> _logs = new List<string>();

    // The piggy bank listed by the server, with money saved for it; its box auto-shows on the map.
    private SaveMoneyActivityController Start(int money)
    {
        UseServerData("{\"activities\":[{\"activityID\":102,\"type\":\"DailyEvent_SaveMoney\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":-1}]}");
        // Written before StartGame, so loading picks up the money under activity 102's key.
        File.WriteAllText(Path.Combine(DataPath, "user.json"), "{\"activityData\":{\"102\":{\"money\":" + money + "}}}");
        Application.logMessageReceived += (condition, stackTrace, type) => _logs.Add(condition);
        StartGame();
        RunFrames(10);
        return ActivityManager.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney);
    }

    private static SaveMoneyActivityBox Box()
    {
        SaveMoneyActivityBox box = Object.FindObjectOfType<SaveMoneyActivityBox>();
        // A box whose object is not active in the hierarchy counts as no box, so a hidden box
        // reads as null.
        return box != null && box.gameObject.activeInHierarchy ? box : null;
    }

    [Theory]
    [InlineData(LevelGroupType.Main, 300, 500)]
    [InlineData(LevelGroupType.BeachActivity, 0, 0)]
    public void LevelCoinsFillThePotOnlyInAMainLevel(LevelGroupType group, int afterWin, int afterAd)
    {
        SaveMoneyActivityUserModel model = (SaveMoneyActivityUserModel)Start(0).GetUserModel();
        GameManager.Instance.GotoLevelScene(new LevelStatus(GameManager.Instance.User, 1, group));
        RunFrames(1);

        // A main-level win adds ten times its coins: 30 becomes 300, then the 20 ad coins add 200,
        // giving 500. In a beach level both events add nothing and lastMoney stays 0.
        MTUnity.EventManager.ExecuteEvent("LEVEL_WIN_GOT_COIN", 30);
        Assert.Equal(afterWin, model.money);
        MTUnity.EventManager.ExecuteEvent("LEVEL_WIN_GOT_COIN_AD", 20);
        Assert.Equal(afterAd, model.money);
        Assert.Equal(0, model.lastMoney);
    }

    /// <summary>
    /// The rows sit on both sides of each threshold. Below 3000 the minimum is not reached and 6000
    /// is full. The pig picture steps every 1500, and negative money falls into the lowest bucket.
    /// </summary>
    [Theory]
    [InlineData(-10, SaveMoneyState.NotReachMininum, SaveMoneyPigState.state1, 1)]
    [InlineData(1499, SaveMoneyState.NotReachMininum, SaveMoneyPigState.state1, 1)]
    [InlineData(1500, SaveMoneyState.NotReachMininum, SaveMoneyPigState.state2, 1)]
    [InlineData(2999, SaveMoneyState.NotReachMininum, SaveMoneyPigState.state2, 1)]
    [InlineData(3000, SaveMoneyState.ReceiveMininumButNotFull, SaveMoneyPigState.state3, 2)]
    [InlineData(4499, SaveMoneyState.ReceiveMininumButNotFull, SaveMoneyPigState.state3, 2)]
    [InlineData(4500, SaveMoneyState.ReceiveMininumButNotFull, SaveMoneyPigState.state4, 2)]
    [InlineData(5999, SaveMoneyState.ReceiveMininumButNotFull, SaveMoneyPigState.state4, 2)]
    [InlineData(6000, SaveMoneyState.Full, SaveMoneyPigState.state5, 3)]
    public void SavedMoneyGivesStatePigAndEntryIcon(int money, SaveMoneyState state, SaveMoneyPigState pig, int icon)
    {
        SaveMoneyActivityController controller = Start(money);
        Assert.Equal(state, controller.GetSaveMoneyState());
        Assert.Equal(pig, controller.GetSaveMoneyPigState());
        // The entry icon's sprite name ends in Status1, 2 or 3, one per saved-money state.
        Assert.EndsWith("Status" + icon, SaveMoneyActivityEntry.Instance.icon.sprite.name);
    }

    // At 3000 Buy purchases at once; below it the confirm box comes first and its Cancel frees Close.
    [Theory]
    [InlineData(3000)]
    [InlineData(2999)]
    public void BuyAsksOnlyBelowTheMinimumAndCloseHidesTheBox(int money)
    {
        Start(money);
        Box().Buy();
        RunFrames(5);
        GameObject confirm = GameObject.Find("ConfirmBox");
        Assert.Equal(money < 3000, confirm != null);
        // At 3000 the store is asked straight away and logs a Failed purchase of savingpot499, so
        // the box is still open for Close below.
        Assert.Equal(money >= 3000, _logs.Contains("MTPurchaseManager: purchase of savingpot499 finished: Failed"));
        if (confirm != null)
            confirm.GetComponent<PlainPopupBox>().OnCancel();
        RunFrames(5);

        Box().Close();
        RunFrames(5);
        Assert.Null(Box());
    }

    [Fact]
    public void EntryShowsTimeLeftReopensTheBoxAndHidesWhenTheEventCloses()
    {
        SaveMoneyActivityController controller = Start(0);
        SaveMoneyActivityEntry entry = SaveMoneyActivityEntry.Instance;
        Assert.True(entry.gameObject.activeInHierarchy);
        // The label is the formatter applied to the model's timeLeft truncated to whole seconds.
        Assert.Equal(UserInfo.FormatUnlimitedTime((int)controller.GetUserModel().timeLeft), entry.timeLabel.text);
        Box().Close();
        RunFrames(5);
        Assert.Null(Box());

        entry.OnClick();
        RunFrames(5);
        Box().Close();
        // Reopening from the entry tracks the panel with arguments 2 and 1.
        Assert.Contains("Tracker.TrackPiggyBankPanel(2, 1)", _logs);

        entry.OnClick();
        RunFrames(5);
        // An empty server list closes the event, hiding both the entry and the box that was just
        // reopened.
        UseServerData("{\"activities\":[]}");
        ActivityManager.Instance.RequestActivityList();
        RunFrames(5);
        Assert.False(entry.gameObject.activeInHierarchy);
        Assert.Null(Box());

        // After a restart the closed event has no controller; a box shown then runs without errors.
        GameManager.Instance.SaveData();
        EngineHost.Reset();
        // Attached again so messages from the restarted game are also captured.
        Application.logMessageReceived += (condition, stackTrace, type) => _logs.Add(condition);
        StartGame();
        Assert.Null(ActivityManager.Instance.GetController(ActivityType.DailyEvent_SaveMoney));
        // Shown by hand with no controller present; the only checks are that the box appears and
        // that no NullReferenceException is logged.
        PopupPanelManager.Current.ShowSaveMoneyActivityBox(false);
        RunFrames(5);
        Assert.NotNull(Box());
        Assert.DoesNotContain(_logs, l => l.StartsWith("NullReferenceException"));
    }
}
