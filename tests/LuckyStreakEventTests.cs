/*
 * Exercises the lucky-streak daily event through the map and level scenes. Start serves one
 * activity and builds a GameManager. It polls frames until the open tracker line is logged, then
 * fetches the controller whose user model holds the streak counters. Level enters and leaves main
 * level 1, calling ActivityManager's level-start and win hooks only when asked. A level without
 * OnLevelStart counts as never started, and one without OnLevelWin counts as lost. Assertions read
 * the model, the map entry icon, the carriage panel bubble and logged tracker lines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LuckyStreakEventTests : TestEnv
{
    /// <summary>
    /// One activity with id 301. The round test swaps that id's text to serve a new round of the
    /// same event type.
    /// </summary>
    private const string Streak = "{\"activities\":[{\"activityID\":301,\"type\":\"DailyEvent_LuckyStreak\",\"level\":0,\"task\":\"\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440}]}";
    private readonly List<string> _logs = new List<string>();
    private GameManager _game;
    private LuckyStreakActivityController _ctrl;

    /// <summary>
    /// Looked up on every access, so it follows the controller's current user model even after a
    /// new round restarts it.
    /// </summary>
    private LuckyStreakActivityUserModel Model { get { return _ctrl.GetUserModel<LuckyStreakActivityUserModel>(); } }

    /// <summary>
    /// Found by full scene path; null when the panel is not in the scene, which the intro test
    /// relies on.
    /// </summary>
    private static GameObject Panel { get { return GameObject.Find("MapScene/uiRoot/BoxHolder/LuckyStreakActivityMainUI"); } }

    // Starts with the event up to the intro's start; unless told, on past the intro and its panel.
    private void Start(bool pastIntro = true)
    {
        UseServerData(Streak);
        Application.logMessageReceived += (condition, stackTrace, type) => _logs.Add(condition);
        _game = new GameObject("GameManager").AddComponent<GameManager>();
        // Polls rather than waiting a fixed time, up to 50 frames; if the line never appears the
        // loop just ends and the later assertions fail.
        for (int i = 0; i < 50 && !_logs.Contains("Tracker.TrackOpenLS(301)"); i++)
        {
            RunFrames(1);
        }
        _ctrl = ActivityManager.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak);
        if (pastIntro)
        {
            RunFrames(10);
            Panel.GetComponent<LuckyStreakActivityMainUI>().ClosePanel();
            RunFrames(10);
        }
    }

    // A main level entered from the map: started or not, during, won or left, then the map again.
    private void Level(bool start, bool win, System.Action during = null)
    {
        _game.GotoLevelScene(new LevelStatus(_game.User, 1, LevelGroupType.Main));
        RunFrames(1);
        if (start)
        {
            ActivityManager.Instance.OnLevelStart();
        }
        during?.Invoke();
        if (win)
        {
            ActivityManager.Instance.OnLevelWin();
        }
        _game.GotoMapScene();
        // Thirty frames give the map scene time to load and the entry time to refresh before the
        // caller reads them.
        RunFrames(30);
    }

    private static void ClickCarriage()
    {
        // SendMessage calls OnPointerClick by name on the carriage object's components, standing
        // in for a tap on the map.
        GameObject.Find("DailyEventLuckyStreak_Map").SendMessage("OnPointerClick");
    }

    [Theory]
    [InlineData(0, "Win levels in a row to get free boosters!")]
    [InlineData(1, "1 win in a row! Keep winning for more boosters!")]
    [InlineData(3, "3 wins in a row! Keep winning for more boosters!")]
    public void WinsRaiseTheStreakOnTheEntryAndTheCarriagePanelsBubble(int wins, string bubble)
    {
        Start();
        for (int i = 0; i < wins; i++)
        {
            Level(true, true);
        }
        // Each started and won level adds one, so three calls to Level(true, true) give 3.
        Assert.Equal(wins, Model.streakCount);
        Transform icon = LuckyStreakActivityEntry.Instance.GetContent().GetChild(0);
        Assert.True(LuckyStreakActivityEntry.Instance.gameObject.activeInHierarchy);
        Assert.Equal(wins > 0, icon.Find("Status2").gameObject.activeSelf);
        if (wins > 0)
        {
            Assert.Equal("Streak " + wins, icon.Find("Status2/Text").GetComponent<Text>().text);
        }

        ClickCarriage();
        RunFrames(10);
        Assert.Equal(bubble, Panel.transform.Find("chatBubbleLabel").GetComponent<Text>().text);
        // Assert.Single with a value requires the panel-open tracker line exactly once, so one
        // click must log it only once.
        Assert.Single(_logs, "Tracker.TrackLSPanel(0, 2, 301)");
    }

    [Fact]
    public void ALossBreaksTheStreakAndAWinWithoutAStartSinceLaunchCountsNothing()
    {
        Start();
        // A win without OnLevelStart leaves the count at 0. Two started wins then make it 2, and
        // the started loss resets it to 0 while lastStreakCount keeps 2.
        Level(false, true);
        Assert.Equal(0, Model.streakCount);
        Level(true, true);
        Level(true, true);
        Level(true, false);
        Assert.Equal(0, Model.streakCount);
        Assert.Equal(2, Model.lastStreakCount);
    }

    [Theory]
    [InlineData(2, "AutoStartProp:Squarex1,AutoStartProp:Linex1", "3", 301)]
    [InlineData(0, "", "1", 301)]
    [InlineData(9, "AutoStartProp:Squarex2,AutoStartProp:Linex2,AutoStartProp:ColorBombx2", "6", 301)]
    [InlineData(9, "AutoStartProp:Squarex2,AutoStartProp:Linex2,AutoStartProp:ColorBombx2", "6", 302)]
    public void AwardsInALevelFollowTheStreakBeforeIt(int streak, string awards, string trackedTier, int round)
    {
        Start();
        if (round != 301)
        {
            // A new round of the event: the same controller starts again.
            UseServerData(Streak.Replace("301", round.ToString()));
            ActivityManager.Instance.RequestActivityList();
            RunFrames(50);
        }
        // Set directly, so the awards depend only on the streak before the level. Streak 2 gives
        // one Square and one Line and tracks tier 3. Streak 9 gives two each of Square, Line and
        // ColorBomb and tracks tier 6.
        Model.streakCount = streak;
        Level(true, true, () =>
        {
            // Read after OnLevelStart and before OnLevelWin, while the count still holds the
            // streak the level began with.
            Assert.Equal(streak, _ctrl.GetStreakCount(true));
            Assert.Equal(awards, string.Join(",", _ctrl.GetAwards(true)));
        });
        Assert.Contains("Tracker.TrackGotLSRewards(" + trackedTier + ", " + round + ")", _logs);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DuringTheIntroTheCarriageIgnoresClicksAndACloseLeavesNoPanel(bool close)
    {
        Start(false);
        ClickCarriage();
        if (close)
        {
            _ctrl.Close(false);
        }
        RunFrames(30);
        // A click during the intro never opens the carriage panel. Without a close the intro's own
        // panel remains; after Close(false) nothing is left.
        Assert.DoesNotContain("Tracker.TrackLSPanel(0, 2, 301)", _logs);
        Assert.Equal(!close, Panel != null);
    }
}
