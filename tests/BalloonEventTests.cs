/*
 * Tests the balloon daily event through TestEnv. StartBalloon serves one balloon activity plus two
 * robot entries, boots the game, then waits for the event's main panel and closes it. PlayLevel
 * plays a level of a given group and logs 31 bombs through the ActivityManager's level hooks. The
 * cases check the bomb count shown on the map entry and the chest payout, and which level groups
 * cache bombs and show the reward only once. They also check the final-rank award when the server
 * replaces the activity, and the NPC ranking filled with the names the robots reply.
 */
using System.IO;
using System.Linq;
using MTUnity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BalloonEventTests : TestEnv
{
    private const string Balloon = "{\"activityID\":201,\"type\":\"DailyEvent_Balloon_A\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440,\"task\":\"\"}";
    /// <summary>
    /// Only two robots are served, so the ranking test expects just the first two NPCs to carry
    /// robot names.
    /// </summary>
    private const string Robots = "\"robots\":[{\"name\":\"Anna\",\"headIcon\":\"k5_portrait\",\"score\":99},{\"name\":\"Ben\",\"headIcon\":\"k8_portrait\",\"score\":98}]";

    private static BalloonActivityUserModel Model { get { return ActivityManager.Instance.GetUserModel<BalloonActivityUserModel>(ActivityType.DailyEvent_Balloon_A); } }

    private static IActivityController Controller { get { return ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A); } }

    private static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    private GameManager StartBalloon()
    {
        UseServerData("{\"activities\":[" + Balloon + "]," + Robots + "}");
        GameManager game = StartGame();
        RunFrames(20);
        // The main panel opens during the start frames; it is closed here so each case begins on
        // the map with no panel in front.
        Find<BalloonActivityMainUI>().ClosePanel();
        RunFrames(10);
        return game;
    }

    private static void PlayLevel(GameManager game, LevelGroupType type, bool win)
    {
        game.GotoLevelScene(new LevelStatus(game.User, 1, type));
        ActivityManager.Instance.OnLevelStart();
        // The bomb count is set after OnLevelStart. OnLevelWin is skipped on a loss, so a lost
        // level still goes through OnLevelComplete.
        LevelController.Current.levelLog.bombGenerateCountForEventC = 31;
        if (win)
            ActivityManager.Instance.OnLevelWin();
        ActivityManager.Instance.OnLevelComplete();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WonLevelBombsPlayOnTheEntryThenTheChestPaysOnceAndTheRankPageShows(bool quitWhileTheChestWaits)
    {
        GameManager game = StartBalloon();
        PlayLevel(game, LevelGroupType.Main, true);
        game.GotoMapScene();
        RunFrames(3);
        Assert.Equal("+31", BalloonActivityEntry.Instance.content.Find("BalloonEntryStatus1(Clone)/BombSpineText").GetComponent<Text>().text);
        // The controller stays paused while the entry shows the won bombs and the chest waits.
        Assert.True(Controller.IsPaused());
        if (quitWhileTheChestWaits)
        {
            // Quitting while the chest waits must still write the 50 cash into user.json, although
            // the chest was never opened.
            EngineHost.Quit();
            Assert.Contains("\"cash\":50,", File.ReadAllText(Path.Combine(DataPath, "user.json")));
            return;
        }

        RunFrames(30);
        Find<OpenGiftView>().OnMainContentClick(null);
        RunFrames(30);
        // The rank page must show the 31 bombs from the won level.
        Assert.Equal("31", Find<BalloonActivityRankUI>().bombCountLabel.text);
        game.GotoMapScene();
        RunFrames(30);

        Assert.Equal(50, game.User.Cash);
        // After the chest pays and the map is shown again, the model must have moved on to period
        // 2.
        Assert.Equal(2, Model.period);
    }

    /// <summary>
    /// Main with a win caches 31 bombs and shows the reward. Bonus with a loss caches 31 bombs but
    /// shows no reward. BeachActivity with a win caches nothing and shows nothing.
    /// </summary>
    [Theory]
    [InlineData(LevelGroupType.Main, true, 31, true)]
    [InlineData(LevelGroupType.Bonus, false, 31, false)]
    [InlineData(LevelGroupType.BeachActivity, true, 0, false)]
    public void MainOrBonusLevelsCacheBombsAndAWinShowsTheRewardOnce(LevelGroupType type, bool win, int cached, bool reward)
    {
        PlayLevel(StartBalloon(), type, win);
        Assert.Equal(cached, Model.bombCache);
        Assert.Equal(reward, Controller.ShowLevelReward());
        // A second call must be false, so the reward shows at most once.
        Assert.False(Controller.ShowLevelReward());
    }

    [Theory]
    [InlineData(99, 300)]
    [InlineData(0, 20)]
    public void CloseAwardsTheFinalRankOnceAndTheNextBalloonWaitsForTheMainUI(int bombs, int gold)
    {
        GameManager game = StartBalloon();
        // Period 2 with the base awards marked as taken leaves the final-rank award as the only
        // cash paid: 300 for 99 bombs and 20 for none.
        Model.period = 2;
        Model.hasGotBaseAwards = true;
        Model.bombCount = bombs;
        // The replacement entry differs only in its activityID, since 201 occurs nowhere else in
        // the entry.
        UseServerData("{\"activities\":[" + Balloon.Replace("201", "202") + "]," + Robots + "}");
        ActivityManager.Instance.RequestActivityList();
        RunFrames(30);
        Find<OpenGiftView>().OnMainContentClick(null);
        RunFrames(30);
        // Even after the gift is opened, the controller keeps the old activity until the main
        // panel is closed.
        Assert.Equal(201, Controller.GetConfig().Id);

        Find<BalloonActivityMainUI>().ClosePanel();
        RunFrames(30);
        Assert.Equal(gold, game.User.Cash);
        Assert.Equal(202, Controller.GetConfig().Id);
        Assert.Equal(0, Model.bombCount);
    }

    [Fact]
    public void NewBalloonRanksAgainstItsGroupsNpcsThatTheRobotsReplyNames()
    {
        StartBalloon();
        // This reads the comma-separated NPC scores of the player's group from
        // BalloonActivityConfig.
        int[] scores = GameData.Load("BalloonActivityConfig").Get("npcGroups").list.Single(g => g.GetString("id") == Model.playerGroup)
            .GetString("scores").Split(',').Select(int.Parse).ToArray();
        int id = MTJSON.Deserialize(GameServer.GameServerStandIn.LastRequest, true).GetInt("robotId");

        Assert.Equal(scores, Model.npcs.Select(n => n.score));
        // The robotId sent to the server must fall between half and four-fifths of the group size.
        // For example, 10 scores allow ids 5 to 8, since 10*4/5 is 8 and InRange includes both
        // ends.
        Assert.InRange(id, scores.Length / 2, scores.Length * 4 / 5);
        // The two robot names fill the first two NPCs in reply order; the third NPC keeps an empty
        // name.
        Assert.Equal(new[] { "Anna", "Ben", "" }, Model.npcs.Take(3).Select(n => n.name));
        // The second NPC must take the second robot's head icon.
        Assert.Equal("k8_portrait", Model.npcs[1].headIcon);
    }
}
