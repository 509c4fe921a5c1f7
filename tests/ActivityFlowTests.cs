using System.IO;
using MTUnity.Utils;
using Xunit;

public class ActivityFlowTests : TestEnv
{
    private const string FoodTruck = "{\"activities\":[{\"activityID\":101,\"type\":\"DailyEvent_FoodTruck_A\",\"level\":0,\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440,\"task\":\"\"}]}";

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
        UseServerData("{\"activities\":[]}");

        ActivityManager.Instance.RequestActivityList();
        RunFrames(5);

        IActivityController controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_A);
        Assert.True(controller.GetUserModel().isClosed);
        Assert.Equal(ActivityStatus.Closed, controller.GetActivityStatus());
    }

    [Fact]
    public void RunningActivityPlaysItsCutsceneThenShowsItsPanelOnMapEntry()
    {
        UseServerData(FoodTruck);
        StartGame().SaveData();
        UnityEngine.EngineHost.Reset();

        StartGame();
        RunFrames(10);

        Assert.True(ActivityManager.Instance.GetUserModel(ActivityType.DailyEvent_FoodTruck_A).isOpenCutsceneFinished);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>());
    }

    [Fact]
    public void NoServerDataStartsNoActivity()
    {
        StartGame();
        Assert.Null(ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_A));
    }
}
