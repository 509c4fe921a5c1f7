/*
 * Tests the food truck daily event on the house map. Start serves one DailyEvent_FoodTruck_A
 * activity with id 101 and starts the game, optionally closing the event's main panel. Win enters
 * the current main level, reports a win through ActivityManager and usually returns to the map,
 * which is how foodCount grows. The tests then watch the ice-cream truck's customer queue, the
 * milestone awards saved in the user's JSON and shown in the level reward panel, the truck's
 * speech bubble, and the local mail sent when the event ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FoodTruckEventTests : TestEnv
{
    private static FoodTruckActivityController Controller { get { return ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_A, false); } }
    private static FoodTruckActivityUserModel Model { get { return Controller.GetUserModel<FoodTruckActivityUserModel>(); } }

    private GameManager Start(bool closePanel = true)
    {
        UseServerData("{\"activities\":[{\"activityID\":101,\"type\":\"DailyEvent_FoodTruck_A\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440,\"task\":\"\"}]}");
        GameManager game = StartGame();
        RunFrames(10);
        if (closePanel)
            Object.FindObjectOfType<FoodTruckActivityMainUI>().ClosePanel();
        return game;
    }

    // A main level entered and won; toMap returns to the map and lets it run 4 s.
    private static void Win(GameManager game, bool toMap = true)
    {
        // A new LevelStatus is built for game.currLevel each time, and the single frame lets the
        // level scene set up before the win is reported.
        game.GotoLevelScene(new LevelStatus(game.User, game.currLevel, LevelGroupType.Main));
        RunFrames(1);
        ActivityManager.Instance.OnLevelStart();
        ActivityManager.Instance.OnLevelWin();
        if (toMap)
        {
            game.GotoMapScene();
            RunFrames(40);
        }
    }

    // The first text a truck's bubble shows within 25 s, or null.
    private static string Spoken()
    {
        // Runs 250 single frames to cover 25 s, the same rate as Win's 40 frames for 4 s.
        for (int f = 0; f < 250; f++)
        {
            RunFrames(1);
            SpeechBubble bubble = Object.FindObjectOfType<SpeechBubble>();
            if (bubble != null)
                return bubble.content.text;
        }
        return null;
    }

    [Fact]
    public void FourWinsQueueTwoCustomersWhomTheTruckServesInTurn()
    {
        GameManager game = Start();
        IcecreamCar car = IcecreamCar.instance;
        // At each "deliver": who stands at the front and behind it.
        var queue = new List<IcecreamCarCustomer>();
        // Records the customers at the first two wait points, so after the last Win the queue
        // holds the pair seen at each delivery of that win.
        car.spine.AnimationState.Event += (t, e) => queue.AddRange(car.WaitPoints.Take(2).Select(car.CheckWaitPointCustomer));
        for (int i = 0; i < 4; i++)
        {
            queue.Clear();
            Win(game);
        }

        Assert.Equal(4, Model.foodCount);
        Assert.NotNull(queue[1]);
        // Distinct keeps order: the front customer, the one behind it, then null once the front
        // point is empty.
        Assert.Equal(new[] { queue[0], queue[1], null }, queue.Distinct());
        // Both served customers are hidden and the truck is idle, playing "stillC".
        Assert.False(queue[0].gameObject.activeSelf || queue[1].gameObject.activeSelf);
        Assert.Equal("stillC", car.spine.AnimationName);

        // A customer placed two points back walks up to the front and is served.
        queue[0].gameObject.SetActive(true);
        // Placing the customer at WaitPoints[2] makes it walk along the queue before it is served.
        queue[0].Init(car.WaitPoints[2]);
        RunFrames(40);
        Assert.False(queue[0].gameObject.activeSelf);
    }

    [Theory]
    [InlineData(2, "\"startProps\":{\"\\w+\":1}", 3600, 0)]
    [InlineData(5, "\"props\":{\"Spoon\":1},\"startProps\":{}", 3600, 0)]
    [InlineData(9, "\"props\":{\"Spoon\":1},\"startProps\":{\"Stripe\":1,\"Square\":1,\"ColorBomb\":1}", 3600, 0)]
    [InlineData(15, "\"props\":{},\"startProps\":{\"Stripe\":1,\"Square\":1,\"ColorBomb\":1}", 7200, 500)]
    public void MilestoneWinGivesItsAwardsWhichTheLevelRewardPanelFlies(int count, string saved, int unlimited, int cash)
    {
        GameManager game = Start();
        // Starting one short of count, a single win reaches the milestone, and the saved JSON,
        // unlimited energy and cash show its awards; for example, count 2 adds one start prop of
        // any name, and count 15 adds 7200 s of energy and 500 cash.
        Model.foodCount = count - 1;
        Win(game, false);
        Assert.Matches(saved, game.User.SerializeToJson(UserDataSerializeType.Local).ToString());
        // The lower bound lets the unlimited timer tick down by a few seconds.
        Assert.InRange(game.User.UnlimitEnergyLeftTime, unlimited - 5, unlimited);
        Assert.Equal(cash, game.User.Cash);

        // The level's reward panel holds the ice-cream panel.
        GameObject panel = Object.Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>("UILevelReward"));
        UILevelReward levelReward = panel.AddComponent<UILevelReward>();
        // The panel is put together by hand: UILevelReward on the prefab and the ice-cream panel
        // on its "FoodTruck" child.
        FoodTruckActivityLvRewardUI ui = panel.transform.Find("FoodTruck").gameObject.AddComponent<FoodTruckActivityLvRewardUI>();
        RunFrames(1);
        ui.OnClickPlay();
        RunFrames(35);
        // Each entry in currAwards flies to the pivot named for this count, for example
        // RewardPivot15.
        Assert.Equal(Controller.currAwards.Count, ui.transform.Find("IceCreamSpine/RewardPivot" + count).childCount);
        Assert.True(levelReward.continueText.activeSelf);
        // After the flight, one click hides the whole reward panel.
        EventTriggerListener.Get(ui.gameObject).OnPointerClick();
        RunFrames(15);
        Assert.False(panel.activeSelf);

        game.GotoMapScene();
        RunFrames(20);
        Win(game);
        // A further win closes the event only when count already equals MAX_FOOD_COUNT, where
        // foodCount stays capped; otherwise the count goes on, and no more cash is given.
        Assert.Equal(count == FoodTruckActivityController.MAX_FOOD_COUNT ? ActivityStatus.Closed : ActivityStatus.Started, Controller.GetActivityStatus());
        Assert.Equal(System.Math.Min(FoodTruckActivityController.MAX_FOOD_COUNT, count + 1), Model.foodCount);
        Assert.Equal(cash, game.User.Cash);
    }

    [Fact]
    public void IdleTruckSpeaksOnlyWithoutABoxAndAMissedCloseMailsOnce()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (condition, stackTrace, type) => logs.Add(condition);
        GameManager game = Start(false);
        // While the main panel is open, no bubble appears within 25 s.
        Assert.Null(Spoken());
        Object.FindObjectOfType<FoodTruckActivityMainUI>().ClosePanel();
        string text = Spoken();
        Assert.Contains(text, IcecreamCar.instance.sBubbleContex.Select(k => LangConfig.Current.GetLangByKey(k)));
        // The text is a localised bubble line, not a raw key containing an underscore.
        Assert.DoesNotContain("_", text);

        // An empty activity list ends the event; a day later, two visits to the map must send the
        // end mail only once.
        UseServerData("{\"activities\":[]}");
        ActivityManager.Instance.RequestActivityList();
        RunFrames(20);
        MTUnity.Utils.TimeUtil.SetNowForTest(System.DateTime.UtcNow.AddDays(1));
        for (int i = 0; i < 2; i++)
        {
            game.GotoMapScene();
            RunFrames(20);
        }
        Assert.Single(logs, "MailManager: local mail Localmail_FoodTruck");
    }
}
