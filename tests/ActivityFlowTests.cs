using System.IO;
using MTUnity.Utils;
using Xunit;

public class ActivityFlowTests : TestEnv
{
    /// <summary>
    /// Both entries share one startAt and endAt window, so they differ only in id, type and
    /// duration.
    /// </summary>
    private const string FoodTruckEntry = "{\"activityID\":101,\"type\":\"DailyEvent_FoodTruck_A\",\"level\":0,\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440,\"task\":\"\"}";
    private const string SaveMoneyEntry = "{\"activityID\":102,\"type\":\"DailyEvent_SaveMoney\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":-1}";
    private const string FoodTruck = "{\"activities\":[" + FoodTruckEntry + "]}";

    [Fact]
    public void ServerActivityStartsAndIsSaved()
    {
        UseServerData(FoodTruck);
        StartGame();

        IActivityController controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_A);
        Assert.NotNull(controller);
        Assert.Equal(ActivityStatus.Started, controller.GetActivityStatus());
        Assert.Equal(101, controller.GetConfig().Id);
        Assert.Contains("\"activityID\":101", File.ReadAllText(Path.Combine(DataPath, "activity_conf.db")));
    }

    [Fact]
    public void ActivityTheServerDropsIsClosed()
    {
        UseServerData(FoodTruck);
        StartGame();
        // The server data is swapped only after the game has started, so the next list request
        // reports the food truck as gone.
        UseServerData("{\"activities\":[]}");

        ActivityManager.Instance.RequestActivityList();
        // Frames are run after the request so that its reply is handled before the checks.
        RunFrames(5);

        IActivityController controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_A);
        Assert.True(controller.GetUserModel().isClosed);
        Assert.Equal(ActivityStatus.Closed, controller.GetActivityStatus());
    }

    [Fact]
    public void StartedActivityPlaysItsCutsceneThenShowsItsPanel()
    {
        UseServerData(FoodTruck);
        StartGame();
        // Ten frames let the opening cutscene finish and the activity's main panel open.
        RunFrames(10);

        Assert.True(ActivityManager.Instance.GetUserModel(ActivityType.DailyEvent_FoodTruck_A).isOpenCutsceneFinished);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>());
    }

    [Fact]
    public void NextActivityShowsOnlyOnceThePanelBeforeItCloses()
    {
        UseServerData("{\"activities\":[" + FoodTruckEntry + "," + SaveMoneyEntry + "]}");
        StartGame();
        RunFrames(10);
        FoodTruckActivityMainUI foodTruck = UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>();
        Assert.NotNull(foodTruck);
        // The second activity's box must wait while the first activity's panel is on screen.
        Assert.Null(UnityEngine.Object.FindObjectOfType<SaveMoneyActivityBox>());

        foodTruck.ClosePanel();
        RunFrames(10);

        Assert.Null(UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SaveMoneyActivityBox>());
    }

    [Fact]
    public void SavedActivityRunsAgainWhenTheServerCannotBeReached()
    {
        UseServerData(FoodTruck);
        StartGame().SaveData();
        UnityEngine.EngineHost.Reset();
        GameServer.GameServerStandIn.DataFile = null;

        StartGame();

        IActivityController controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_A);
        Assert.Equal(ActivityStatus.Started, controller.GetActivityStatus());
        // The restored activity must count its opening cutscene as already finished.
        Assert.True(controller.GetUserModel().isOpenCutsceneFinished);
    }

    [Fact]
    public void NoServerDataStartsNoActivity()
    {
        StartGame();
        Assert.Null(ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_A));
    }
}
