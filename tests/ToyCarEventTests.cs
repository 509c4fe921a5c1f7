/*
 * Tests for the toy car race activity (ActivityType.ToyCarEvent): joining, scoring from levels,
 * the race screen, awards, pillow flights, closing and map cutscenes. Restart plays a first start
 * and saves, then rewrites the saved user.json text with (from, to) replacements. It then starts
 * again, so a test can begin from a chosen period, car, score or award log. Cutscene finish events
 * from that second start on are recorded in _cutscenes. Model is read fresh on each use, so it
 * always reflects the current game.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ToyCarEventTests : TestEnv
{
    /// <summary>
    /// One ToyCarEvent activity with id 201. Tests replace "201" with "202" to list a following
    /// race instead.
    /// </summary>
    private const string Race = "{\"activities\":[{\"activityID\":201,\"type\":\"ToyCarEvent\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440,\"task\":\"\"}]}";
    /// <summary>
    /// Save text for a player in period 1 on car 2; the score value is appended by each test.
    /// </summary>
    private const string Car2 = "\"period\":1,\"carId\":2,\"score\":";
    private readonly List<string> _cutscenes = new List<string>();

    private static ToyCarRacingActivityUserModel Model
    {
        get { return ActivityManager.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent); }
    }

    // A first start plays the opening; its save, edited by (from, to) pairs, starts the game again.
    private GameManager Restart(string server, params string[] edits)
    {
        UseServerData(Race);
        StartGame().SaveData();
        // Clears engine state so the following StartGame is a fresh start that reads the edited
        // save.
        EngineHost.Reset();
        string userFile = Path.Combine(DataPath, "user.json");
        string text = File.ReadAllText(userFile);
        // Edits come in pairs, and each Replace changes every occurrence of its "from" text.
        for (int i = 0; i < edits.Length; i += 2)
            text = text.Replace(edits[i], edits[i + 1]);
        File.WriteAllText(userFile, text);
        UseServerData(server);
        // Registered before the second start so cutscenes that finish during startup are captured
        // too.
        MTUnity.EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, (c, t) => _cutscenes.Add(c.name));
        return StartGame();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void JoinTakesThePickedCar(bool pick)
    {
        UseServerData(Race);
        StartGame();
        int changed = 0;
        MTUnity.EventManager.RegisterEvent(ToyCarRacingActivityController.EVT_PERIOD_CHANGED, () => changed++);
        Object.FindObjectOfType<ToyCarRacingActivityIntroUI>().OnJoinBtnClicked();
        RunFrames(5);
        ToyCarRacingActivitySelectTeamUI team = Object.FindObjectOfType<ToyCarRacingActivitySelectTeamUI>();
        if (pick)
            team.OnCar2Selected();
        team.OnJoinBtnClicked();
        RunFrames(5);

        // Joining without picking a car leaves period and car at 0 and raises no period change.
        // Picking car 2 joins period 1 on car 2 and raises it once.
        Assert.Equal(pick ? 1 : 0, Model.period);
        Assert.Equal(pick ? 2 : 0, Model.carId);
        Assert.Equal(pick ? 1 : 0, changed);
    }

    [Theory]
    [InlineData("1,\"carId\":2", 347, 350, 1)]
    [InlineData("0,\"carId\":0", 342, 342, 0)]
    public void MainLevelScoresItsRedPillowsInTheRace(string period, int afterWin, int afterComplete, int got)
    {
        // The save starts at score 342, either joined (period 1, car 2) or not joined (period 0,
        // car 0).
        GameManager game = Restart(Race, "\"period\":0,\"carId\":0,\"score\":0", "\"period\":" + period + ",\"score\":342");
        game.GotoLevelScene(new LevelStatus(game.User, 1, LevelGroupType.Main));
        RunFrames(1);
        ActivityManager.Instance.OnLevelStart();
        LevelController.Current.levelLog.redElementCountForCarEvent = 5;
        ActivityManager.Instance.OnLevelWin();
        // Joined, a win with 5 red elements gives 342 + 5 = 347.
        Assert.Equal(afterWin, Model.score);
        LevelController.Current.levelLog.redElementCountForCarEvent = 8;
        ActivityManager.Instance.OnLevelComplete();

        // Completion with a count of 8 ends at 342 + 8 = 350, so the 5 counted at the win are not
        // added twice. When not joined, the score stays 342 and no award entry is set.
        Assert.Equal(afterComplete, Model.score);
        Assert.Equal(new[] { got, got, 0, 0 }, Model.awardsGotLog);
    }

    [Fact]
    public void RaceScreenShowsThePlayersCarAndGrantsTheFirstTier()
    {
        // Starts on car 2 at 350 with the first two award log entries at 1.
        GameManager game = Restart(Race, "\"period\":0,\"carId\":0,\"score\":0", Car2 + "350", "\"awardsGotLog0\":0,\"awardsGotLog1\":0", "\"awardsGotLog0\":1,\"awardsGotLog1\":1");
        RunFrames(10);

        Assert.Equal("350", Object.FindObjectOfType<ToyCarRacingActivityMainUI>().cars[1].scoreLabel.text);
        Assert.Equal(50, game.User.Cash);
        // The first entry moves from 1 to 2, and cash reads 50 after the restart.
        Assert.Equal(new[] { 2, 1, 0, 0 }, Model.awardsGotLog);

        // A box with energy and unlimited energy holds the energy display only until the map clears it.
        ToyCarRacingActivityController race = ActivityManager.Instance.GetController<ToyCarRacingActivityController>(ActivityType.ToyCarEvent);
        race.SendAwards(2, new List<SystemAwardItem> { new SystemAwardItem(SysteItemType.Energy, 0, 5), new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, 1800) });
        race.ClearDelayInfos();
        Assert.False(UserInfo.Current.energyPropertyView.HasDelayInfo);
    }

    [Fact]
    public void ACollectStartedByTheLastCollectsCallbackRunsItsOwn()
    {
        Restart(Race, "\"period\":0,\"carId\":0,\"score\":0", Car2 + "0");
        RunFrames(10);
        ToyCarRacingActivityEntry entry = ToyCarRacingActivityEntry.Instance;
        int fired = 0;
        // The inner FlyPillow starts from the outer one's callback. Its own callback must still
        // fire exactly once within forty frames.
        entry.FlyPillow(5, () => entry.FlyPillow(3, () => fired++));
        RunFrames(40);

        Assert.Equal(1, fired);
    }

    [Theory]
    [InlineData("999", 300, "E_DailyEvent_RaceTrack_Winner", 201)]
    [InlineData("0", 0, "E_DailyEvent_RaceTrack_NonWinner", 202)]
    public void ClosingGivesTheTeamAwardOnlyToTheWinner(string score, int cash, string cutscene, int configAfter)
    {
        // The next race is listed; it waits until the closing ends (the winner's gift view is open).
        GameManager game = Restart(Race.Replace("201", "202"), "\"period\":0,\"carId\":0,\"score\":0", Car2 + score, "\"headPicPath\":\"\",\"score\":0", "\"headPicPath\":\"\",\"score\":100");
        RunFrames(10);

        Assert.Equal(cash, game.User.Cash);
        // The winner gets 300 cash and the winner cutscene; the loser gets none and the non-winner
        // cutscene. The race id stays 201 for the winner and moves to 202 otherwise.
        Assert.Contains(cutscene, _cutscenes);
        Assert.Equal(configAfter, ActivityManager.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MapCarsRollCarBoomCutscenesOnlyWithNoBox(bool box)
    {
        Restart(Race);
        if (box)
            PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI();
        // Drops cutscenes recorded during startup, so only those played after the box decision
        // count.
        _cutscenes.Clear();
        RunFrames(100);

        // With no box, a CarBoom cutscene plays within 100 frames; with the intro box open, none
        // does.
        Assert.Equal(!box, _cutscenes.Exists(n => n.StartsWith("E_DailyEvent_RaceTrack_CarBoom")));
    }
}
