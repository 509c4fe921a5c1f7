/*
 * Checks three popups against the running engine. StartLevel starts a game, enters main level 1,
 * runs one frame and then begins copying every log message into _logs. Each test shows a popup
 * through PopupPanelManager.Current and calls its handlers directly. It advances frames and then
 * asserts on widget state, user cash, the saved JSON and exact logged lines. The reward-box test
 * uses a plain StartGame with no log capture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelPanelTests : TestEnv
{
    /// <summary>
    /// Kept in arrival order with duplicates, so a test can count how often one exact message was
    /// logged.
    /// </summary>
    private readonly List<string> _logs = new List<string>();

    private GameManager StartLevel()
    {
        GameManager game = StartGame();
        game.GotoLevelScene(new LevelStatus(game.User, 1, LevelGroupType.Main));
        RunFrames(1);
        // Attached only after the level's first frame, so messages from startup and scene loading
        // never reach _logs.
        Application.logMessageReceived += (condition, stackTrace, type) => _logs.Add(condition);
        return game;
    }

    private static GameObject Child(Component panel, string name)
    {
        // Transform.Find returns null on a miss, so a renamed child throws a
        // NullReferenceException here instead of failing an assertion.
        return panel.transform.Find(name).gameObject;
    }

    [Fact]
    public void LevelIntroUnlocksOnVideoErrorThenStartsTheLevel()
    {
        GameManager game = StartLevel();
        Assert.Equal(SceneType.LevelScene, game.CurrSceneType);
        Assert.True(HopEnvController.Current == null);

        PopupPanelManager.Current.ShowObstaclesIntroducePanel("intro.mp4");
        ObstaclesIntroducePanel panel = Object.FindObjectOfType<ObstaclesIntroducePanel>();
        Button button = Child(panel, "_continueButton").GetComponent<Button>();
        Assert.Contains("Tracker.TrackBeachGuide(1, 0, 0)", _logs);
        Assert.Equal("Watch how the new piece in this level works.", Child(panel, "_des").GetComponent<Text>().text);
        // The continue button is disabled on the frame the panel opens and becomes interactable
        // one frame later.
        Assert.False(button.interactable);
        RunFrames(1);
        Assert.True(button.interactable);

        panel.OnContinue();
        RunFrames(10);
        Assert.Contains("Tracker.TrackBeachGuide(1, 1, 0)", _logs);
        Assert.False(panel.IsShown());
        Assert.Contains("LevelController: level start", _logs);

        game.GotoMapScene();
        RunFrames(1);
        Assert.Equal(SceneType.LevelScene, game.LastSceneType);
        Assert.True(LevelController.Current == null);
    }

    [Theory]
    [InlineData(90, SysteItemType.StartProp, false, 0, "\"startProps\":{\"Stripe\":3}")]
    [InlineData(89, SysteItemType.StartProp, false, 89, "\"startProps\":{}")]
    [InlineData(90, SysteItemType.Prop, false, 0, "\"props\":{\"Spoon\":3}")]
    [InlineData(90, SysteItemType.Prop, true, 90, "\"props\":{}")]
    public void MorePropBuyPanelBuysWhatCashCovers(int cash, SysteItemType type, bool close, int cashAfter, string saved)
    {
        GameManager game = StartLevel();
        game.User.AddCash(cash, TrackGotSource.Cheat);
        PopupPanelManager.Current.ShowMorePropBuyBox(new PropBuyInfo { type = (int)type, id = 1 });
        RunFrames(5);
        MorePropBuyPanel panel = Object.FindObjectOfType<MorePropBuyPanel>();
        if (close)
            panel.OnClose();
        else
            panel.OnBuyItem();
        RunFrames(5);

        // A purchase is inferred from a change in cash. In the first row 90 drops to 0, so bought
        // is true. In the 89 row cash stays at 89, so it is false and the coin shop must be shown.
        bool bought = cashAfter != cash;
        Assert.Equal(cashAfter, game.User.Cash);
        Assert.Contains(saved, game.User.SerializeToJson(UserDataSerializeType.Local).ToString());
        Assert.False(panel.IsShown());
        // The hidden message is logged once after a buy or a close, and not at all when cash fell
        // short.
        Assert.Equal(bought || close ? 1 : 0, _logs.FindAll(l => l == "LevelController: more prop buy box hidden").Count);
        Assert.Equal(!bought && !close, _logs.Contains("PopupPanelManager: show DiamondShopBox: via BuyPropItem, tab Coins"));
    }

    [Fact]
    public void VideoAdsRewardBoxCollectsOnceAfterTheCount()
    {
        StartGame();
        PopupPanelManager.Current.ShowVideoAdsRewardBox();
        VideoAdsRewardBox box = Object.FindObjectOfType<VideoAdsRewardBox>();
        // The first call only counts up: after 20 frames the box is still open with 20 on its
        // counter. The second call closes it, and a third call on the closed box leaves the coin
        // image inactive.
        box.RewardAndClose();
        RunFrames(20);
        Assert.True(box.IsShown());
        Assert.Equal("20", Child(box, "_numText").GetComponent<Text>().text);

        box.RewardAndClose();
        RunFrames(20);
        Assert.False(box.IsShown());
        box.RewardAndClose();
        Assert.False(Child(box, "_coinImg").activeSelf);
    }
}
