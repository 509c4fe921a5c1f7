/*
 * Tests ActivityManager's handling of timed activities. Act builds one server entry and Serve
 * wraps entries into the activity list. Each test starts a game, then checks status, time left,
 * map entries, level-button decorations, ordering or saved models. Time passes through EngineHost
 * frames, a background pause or a pinned clock, and some tests restart the engine to reload the
 * saved state. The last test checks the message built for a server request.
 */
using System.Linq;
using MTUnity;
using MTUnity.UI;
using MTUnity.Utils;
using UnityEngine;
using Xunit;

public class TimedActivityTests : TestEnv
{
    private static ActivityManager Manager { get { return ActivityManager.Instance; } }

    /// <summary>
    /// gate holds the level and task conditions, and endAt is fixed. duration is in minutes:
    /// duration 1 gives 59–60 seconds left in the first test.
    /// </summary>
    private static string Act(int id, string type, int duration, string gate = "\"level\":0,\"task\":\"\"", long startAt = 1700000000)
    {
        return "{\"activityID\":" + id + ",\"type\":\"" + type + "\"," + gate + ",\"startAt\":" + startAt + ",\"endAt\":4102444800,\"duration\":" + duration + "}";
    }

    private void Serve(params string[] activities)
    {
        UseServerData("{\"activities\":[" + string.Join(",", activities) + "]}");
    }

    private const string FoodTruck = "DailyEvent_FoodTruck_A", Ducks = "DailyEvent_Ducks";

    [Fact]
    public void PromotionCountsDownOnceThroughTheBackgroundAndCloses()
    {
        Serve(Act(201, "Apple_Feature_0801", 1));
        StartGame();
        int closes = 0;
        // Registered after start, so only closes from this point on are counted.
        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, t => closes++);
        Assert.Equal(ActivityStatus.Started, Manager.GetActivityStatus(ActivityType.Apple_Feature_0801));
        Assert.InRange(Manager.GetTimeLeft(ActivityType.Apple_Feature_0801), 59, 60);
        RunFrames(5);
        double before = Manager.GetTimeLeft(ActivityType.Apple_Feature_0801);

        // Thirty seconds of real time pass while paused, and on resume the time left has dropped
        // by exactly 30.
        EngineHost.SetApplicationPause(true);
        EngineHost.PassRealtime(30);
        EngineHost.SetApplicationPause(false);
        Assert.Equal(before - 30, Manager.GetTimeLeft(ActivityType.Apple_Feature_0801));

        // 300 frames of 0.1 s are 30 s, more than the roughly 29.5 s left, so the activity closes
        // and the event fires once.
        RunFrames(300);
        Assert.Equal(ActivityStatus.Closed, Manager.GetActivityStatus(ActivityType.Apple_Feature_0801));
        Assert.Equal(1, closes);
    }

    [Theory]
    [InlineData("\"level\":99,\"task\":\"\"")]
    [InlineData("\"level\":0,\"task\":\"unfinished\"")]
    public void GatedActivityDoesNotStartAndShowsNoEntry(string gate)
    {
        Serve(Act(103, Ducks, 1440, gate));
        StartGame();
        RunFrames(10);

        // startTime stays 0 for an activity that never started.
        Assert.Equal(0, Manager.GetUserModel(ActivityType.DailyEvent_Ducks).startTime);
        Assert.False(FindDucksActivityEntry.Instance.gameObject.activeSelf);
        Assert.False(FindDucksActivityLvBtnDeco.Instance.normalBtnDeco.gameObject.activeSelf);
    }

    [Fact]
    public void ServerListSkipsEndedActivitiesAndSavedClosedOnesLoseTheirController()
    {
        Serve(Act(101, FoodTruck, 1440));
        StartGame();
        Manager.GetController(ActivityType.DailyEvent_FoodTruck_A).Close(false);
        Manager.GetActivityUserModel().SerializeToJson(UserDataSerializeType.Local);
        TimeUtil.SetNowForTest(TimeUtil.FromUTCTimestamp(1800000000));
        // The same ducks entry with endAt equal to the new clock time, so it has already ended.
        string ended = Act(104, Ducks, 1440).Replace("4102444800", "1800000000");

        // The ended entry gets no controller, and FoodTruck, saved as closed, loses its controller
        // even though it is still listed.
        Manager.UpdateActivitiesInfo(MTJSON.Deserialize("[" + ended + "," + Act(101, FoodTruck, 1440) + "]", true).list, 1800000000);

        Assert.Null(Manager.GetController(ActivityType.DailyEvent_Ducks));
        Assert.Null(Manager.GetController(ActivityType.DailyEvent_FoodTruck_A));
    }

    [Fact]
    public void FoodTruckEntryShowsItsTimeOnReentryAndItsClickReopensThePanel()
    {
        Serve(Act(101, FoodTruck, 1440));
        GameManager game = StartGame();
        RunFrames(10);
        UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>().ClosePanel();
        game.GotoMapScene();
        RunFrames(10);
        FoodTruckActivityEntry entry = FoodTruckActivityEntry.Instance;

        Assert.True(entry.gameObject.activeInHierarchy);
        // The label is the formatter applied to the time left truncated to whole seconds.
        Assert.Equal(UserInfo.FormatUnlimitedTime((int)Manager.GetTimeLeft(ActivityType.DailyEvent_FoodTruck_A)), entry.timeLabel.text);
        Assert.True(FoodTruckActivityLvBtnDeco.Instance.normalBtnDeco.gameObject.activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>());
        // The click opens the panel at once, without waiting a frame.
        entry.gameObject.SendMessage("OnClick");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>());
    }

    private static string ShownEntries()
    {
        Transform group = FoodTruckActivityEntry.Instance.transform.parent;
        // Names of the entry group's active children, sorted and comma-joined; an empty string
        // when none is active.
        return string.Join(",", Enumerable.Range(0, group.childCount).Select(i => group.GetChild(i).gameObject).Where(e => e.activeSelf).Select(e => e.name).OrderBy(n => n));
    }

    [Fact]
    public void OnlyRunningActivitiesHaveTheirEntryOnTheMap()
    {
        Serve();
        StartGame();
        Assert.Equal("", ShownEntries());

        // Restarted before serving FoodTruck, so the empty-list game leaves nothing behind.
        EngineHost.Reset();
        Serve(Act(101, FoodTruck, 1440));
        StartGame();
        RunFrames(10);
        UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>().ClosePanel();
        Assert.Equal("FoodTruckActivityEntry", ShownEntries());

        // Requesting the list again adds the balloon activity while the game keeps running.
        Serve(Act(101, FoodTruck, 1440), Act(201, "DailyEvent_Balloon_A", 1440));
        Manager.RequestActivityList();
        RunFrames(30);
        UnityEngine.Object.FindObjectOfType<BalloonActivityMainUI>().ClosePanel();
        RunFrames(10);
        Assert.Equal("BalloonActivityEntry,FoodTruckActivityEntry", ShownEntries());
    }

    [Fact]
    public void SavedDucksCacheEntersTheMapAndCountsDown()
    {
        Serve(Act(103, Ducks, 1440));
        GameManager game = StartGame();
        RunFrames(10);
        Manager.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCache = 1;
        game.SaveData();
        EngineHost.Reset();

        StartGame();
        // Read right after start; 20 frames of 0.1 s then take 2 seconds off.
        double left = Manager.GetTimeLeft(ActivityType.DailyEvent_Ducks);
        RunFrames(20);

        Assert.True(FindDucksActivityEntry.Instance.gameObject.activeSelf);
        Assert.Equal(left - 2, Manager.GetTimeLeft(ActivityType.DailyEvent_Ducks));
    }

    [Theory]
    [InlineData(500, 500, true)]
    [InlineData(600, 500, false)]
    public void LatestStartedActivityLeadsTheMapAndDecoratesTheLevelButton(long foodTruckStart, long ducksStart, bool ducksFirst)
    {
        // The server starts the ducks 100 seconds later, but the test then overwrites both saved
        // startTime values.
        Serve(Act(101, FoodTruck, 1440), Act(103, Ducks, 1440, startAt: 1700000100));
        StartGame();
        RunFrames(10);
        UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>().ClosePanel();
        RunFrames(20);
        Manager.GetUserModel(ActivityType.DailyEvent_FoodTruck_A).startTime = foodTruckStart;
        Manager.GetUserModel(ActivityType.DailyEvent_Ducks).startTime = ducksStart;
        // With FoodTruck at 600 and ducks at 500, FoodTruck leads; with both at 500, the ducks
        // lead.
        RunFrames(1);

        Assert.Equal(ducksFirst, Manager.GetIsShowLvBtnDeco(ActivityType.DailyEvent_Ducks));
        Assert.Equal(!ducksFirst, Manager.GetIsShowLvBtnDeco(ActivityType.DailyEvent_FoodTruck_A));
        Transform group = FoodTruckActivityEntry.Instance.transform.parent;
        int i = 0;
        while (group.GetChild(i).name != "FindDucksActivityEntry" && group.GetChild(i).name != "FoodTruckActivityEntry")
            i++;
        Assert.Equal(ducksFirst ? "FindDucksActivityEntry" : "FoodTruckActivityEntry", group.GetChild(i).name);
        Assert.Equal(0, FoodTruckActivityEntry.Instance.CompareTo(FoodTruckActivityEntry.Instance));
    }

    [Fact]
    public void AddedDuckUnfoldsTheGroupAndHoldsFinalAutoShowsUntilItCollapses()
    {
        Serve(Act(103, Ducks, 1440));
        StartGame();
        RunFrames(10);
        FindDucksActivityEntry entry = FindDucksActivityEntry.Instance;

        // Adding a duck with animation expands the entry group and marks an entry as animating.
        // Thirty frames later the group has collapsed and the flag is clear.
        entry.AddOneDuck(true);
        Assert.Equal(MapButtonEntryGroupContent.State.Expanded, entry.entryGroup.contentState);
        Assert.True(ActivityEntry.hasAnimatingEntry);

        RunFrames(30);
        Assert.Equal(MapButtonEntryGroupContent.State.Collapsed, entry.entryGroup.contentState);
        Assert.False(ActivityEntry.hasAnimatingEntry);
    }

    [Fact]
    public void LastClosedModelIsTheLatestClosedTriggeredOne()
    {
        StartGame();
        MTJSONObject saved = MTJSONObject.CreateDict(), confs = MTJSONObject.CreateList();
        // id, startAt, closed, triggered: 3 wins (latest start among closed, triggered ones, then higher id).
        foreach (string row in new[] { "9,100,true,true", "2,200,true,true", "3,200,true,true", "4,300,true,false", "5,400,false,true" })
        {
            string[] fields = row.Split(',');
            confs.Add(MTJSON.Deserialize("{\"activityID\":" + fields[0] + ",\"type\":\"Apple_Feature_0801\",\"startAt\":" + fields[1] + "}", true));
            // timeLeft is set to the id, so the returned model shows which row was picked.
            saved.Add(fields[0], MTJSON.Deserialize("{\"timeLeft\":" + fields[0] + ",\"isClosed\":" + fields[2] + ",\"isOpenCutsceneTriggered\":" + fields[3] + "}", true));
        }
        // Both tables are replaced directly, without a server round.
        Manager.GetActivityConfigDataModel().Data = confs;
        Manager.GetActivityUserModel().Data = saved;

        Assert.Equal(3, Manager.GetLastCloseUserModel<IOSFeaturePromotionUserModel>(ActivityType.Apple_Feature_0801).timeLeft);
        // A type with no rows gives null.
        Assert.Null(Manager.GetLastCloseUserModel<IOSFeaturePromotionUserModel>(ActivityType.feature_promotion_amazon));
    }

    [Fact]
    public void ServerMessageCarriesCommandTimeBuildAndStore()
    {
        // Pinned clock, so the message's time field is exactly "1234".
        TimeUtil.SetNowForTest(TimeUtil.FromUTCTimestamp(1234));
        MTJSONObject message = MTJSON.Deserialize(new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.GetActivityInfo, "{\"ids\":[1]}")).GetMessage(), true);

        Assert.Equal("GetActivityInfo", message.GetString("cmd", null));
        Assert.Equal("1234", message.GetString("time", null));
        Assert.Equal(Application.version, message.GetString("buildVersion", null));
        // buildVersion is the application version, and the store field reads GooglePlay in this
        // environment.
        Assert.Equal("GooglePlay", message.GetString("store", null));
        Assert.NotNull(message.Get("ids"));
    }
}
