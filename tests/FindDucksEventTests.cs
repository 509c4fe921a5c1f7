/*
 * Tests the duck-finding daily event. Start pins the clock, serves one DailyEvent_Ducks activity
 * with id 301, starts the game, records every log message in _logs and closes the event's main
 * panel. Tap clicks the map's duck manager, and Count searches the logs for tracking and UI
 * messages. The tests read and set ducksCount, ducksCache, ducksCountOneDay and awardReceivedCount
 * on the user model. Start must run before the other helpers, since _ducks and _model are set only
 * there.
 */
using System;
using System.Collections.Generic;
using MTUnity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FindDucksEventTests : TestEnv
{
    private const string Ducks = "{\"activities\":[{\"activityID\":301,\"type\":\"DailyEvent_Ducks\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440}]}";
    private readonly List<string> _logs = new List<string>();
    private DateTime _now = new DateTime(2030, 1, 1, 12, 0, 0, DateTimeKind.Local);
    private FindDucksActivityController _ducks;
    private FindDucksActivityUserModel _model;

    private void Start()
    {
        TimeUtil.SetNowForTest(_now);
        UseServerData(Ducks);
        StartGame();
        RunFrames(20);
        // Registered after the game starts, so only messages caused by the test's own actions are
        // counted.
        Application.logMessageReceived += (condition, stackTrace, type) => _logs.Add(condition);
        _ducks = ActivityManager.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks);
        _model = (FindDucksActivityUserModel)_ducks.GetUserModel();
        Close("FindDucksActivityMainUI");
    }

    private static void Close(string box)
    {
        // Boxes are found by path under the map's BoxHolder and closed through their OnClose
        // message.
        GameObject.Find("MapScene/uiRoot/BoxHolder/" + box).SendMessage("OnClose");
        RunFrames(10);
    }

    private static void Tap(int times)
    {
        for (int i = 0; i < times; i++)
        {
            GameObject.Find("MapDucksManager(Clone)").SendMessage("OnDuckClicked");
            RunFrames(10);
        }
    }

    private int Count(string log)
    {
        return _logs.FindAll(l => l.Contains(log)).Count;
    }

    [Fact]
    public void FiveMapDucksGiveAnHourOnceAndTheClosedPopupStaysClosed()
    {
        Start();
        Tap(5);
        // Five ducks earn one award: one hour (3600 seconds) of unlimited energy and one tracking
        // call.
        Assert.Equal(new[] { 5, 1, 3600, 1 }, new[] { _model.ducksCount, _model.awardReceivedCount, GameManager.Instance.User.UnlimitEnergyLeftTime, Count("TrackGetDuckRewards(301)") });
        // The entry shows "0/5" while ducksCount itself stays at 5.
        Assert.Equal("0/5", GameObject.Find("MapScene/uiRoot/MapButtonEntryGroup/FindDucksActivityEntry/Content/MapEntryIcon(Clone)/ProgressText").GetComponent<Text>().text);
        Close("FindDucksActivityMapEnegyUI");
        RunFrames(20);
        Assert.Equal(0, _ducks.GetDelayInfoEnergyCount());
        Assert.Null(GameObject.Find("MapScene/uiRoot/BoxHolder/FindDucksActivityMapEnegyUI"));
        // Closing the popup clears the delayed award, and the popup is never shown again.
        Assert.Equal(1, Count("show FindDucksActivityMapEnegyUI"));

        // Two hours in one popup, then a later award gives one hour.
        _model.ducksCache = 9;
        // Trace: 5 found plus 9 cached plus this tap is 15, which crosses 10 and 15 for awards 2
        // and 3; later, 15 + 4 + 1 is 20 for award 4, so the hours total 4 × 3600.
        Tap(1);
        RunFrames(20);
        Close("FindDucksActivityMapEnegyUI");
        _model.ducksCache = 4;
        Tap(1);
        Assert.Equal(new[] { 4, 4 * 3600 }, new[] { _model.awardReceivedCount, GameManager.Instance.User.UnlimitEnergyLeftTime });
    }

    [Fact]
    public void LevelEntryCountsTheCacheAndAMainWinAddsADuckBackOnTheMap()
    {
        Start();
        _model.ducksCount = 3;
        _model.ducksCache = 4;
        GameManager game = GameManager.Instance;
        game.GotoLevelScene(new LevelStatus(game.User, 1, LevelGroupType.Main));
        // Entering a level folds the cache in: 3 + 4 = 7 ducks, which crosses 5 for one award,
        // with nothing left delayed.
        Assert.Equal(new[] { 7, 1, 0, 0 }, new[] { _model.ducksCount, _model.awardReceivedCount, _model.ducksCache, _ducks.GetDelayInfoEnergyCount() });
        ActivityManager.Instance.OnLevelStart();
        ActivityManager.Instance.OnLevelWin();
        // A main-level win puts one duck in the cache and counts it for the day; returning to the
        // map moves it into ducksCount (7 + 1 = 8).
        Assert.Equal(new[] { 1, 1 }, new[] { _model.ducksCache, _model.ducksCountOneDay });
        game.GotoMapScene();
        RunFrames(20);
        Assert.Equal(new[] { 8, 0 }, new[] { _model.ducksCount, _model.ducksCache });
    }

    [Fact]
    public void AtTheDailyCapTapsStopTheAlertWaitsForTheEnergyAndANewDayResets()
    {
        Start();
        _model.ducksCount = 4;
        // Starting one below the daily cap, the first tap reaches the cap and the second is
        // ignored, so one duck is tracked and ducksCount goes from 4 to 5.
        _model.ducksCountOneDay = FindDucksActivityController.MAX_DUCK_COUNT_ONE_DAY - 1;
        Tap(2);
        Assert.Equal(new[] { FindDucksActivityController.MAX_DUCK_COUNT_ONE_DAY, 5, 1, 0 }, new[] { _model.ducksCountOneDay, _model.ducksCount, Count("TrackGetDuck(1, 1, 301)"), Count("found all the ducks") });
        // The fifth duck's award popup is open, so the "found all the ducks" alert waits until
        // that popup closes.
        Close("FindDucksActivityMapEnegyUI");
        RunFrames(20);
        Assert.Equal(1, Count("found all the ducks"));
        // Thirteen hours past the fixed noon start falls on the next day, which resets the daily
        // count.
        TimeUtil.SetNowForTest(_now.AddHours(13));
        RunFrames(20);
        Assert.Equal(0, _model.ducksCountOneDay);
    }

    [Fact]
    public void ConfigArrivingBeforeTheCloseCutsceneRunsAfterItFromZero()
    {
        Start();
        Tap(1);
        string finished = "";
        MTUnity.EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, (cutscene, type) => finished += cutscene.name + _ducks.GetConfig().Id);
        // A new config with id 302 arrives: the finish event sees the end cutscene with 301 and
        // then the start cutscene with 302, and the counts start from zero.
        UseServerData(Ducks.Replace("301", "302"));
        ActivityManager.Instance.RequestActivityList();
        RunFrames(30);
        Assert.Equal("E_DailyEvent_FoundDucks_End301E_DailyEvent_FoundDucks_Start302", finished);
        Assert.Equal(new[] { 302, 0, 0 }, new[] { _ducks.GetConfig().Id, _model.ducksCount, _model.ducksCountOneDay });
    }

    [Fact]
    public void LvRewardUICallsInOverAfterInAndOutOverAfterOut()
    {
        string calls = "";
        FindDucksActivityLvRewardUI ui = UnityEngine.Object.Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(FindDucksActivityController.LV_REWARD_UI_PREFAB)).GetComponent<FindDucksActivityLvRewardUI>();
        // The panel calls its first callback once the In state is reached and its second once the
        // Out state is reached.
        ui.Init(() => calls += "in", () => calls += "out");
        RunFrames(1);
        ui.SetState(FindDucksActivityLvRewardUI.State.In);
        RunFrames(3);
        Assert.Equal("in", calls);
        ui.SetState(FindDucksActivityLvRewardUI.State.Out);
        RunFrames(3);
        Assert.Equal("inout", calls);
    }
}
