/*
 * Tests for the top bar (UserInfo) that shows the gold, star and energy counters. Each test writes
 * a save and server data, starts the game, then drives Show/Hide, map visits, purchases and held
 * values. It asserts on label texts and on the bar's active flag and view scales. Delay infos
 * (AddDelayInfo/RemoveDelayInfo) hold back part of a value, so the label trails the model until
 * the hold is removed or times out.
 */
using System.IO;
using MTUnity.Utils;
using UnityEngine;
using Xunit;

public class TopBarTests : TestEnv
{
    /// <summary>
    /// Writes user.json under DataPath before StartGame so the game loads it. The default save
    /// gives cash 300, star base 12 and energy 4. The server data lists no activities, so no
    /// activity UI takes part.
    /// </summary>
    private UserInfo Start(string save = "{\"cash\":300,\"starInfo\":{\"base\":12},\"energy\":4}")
    {
        File.WriteAllText(Path.Combine(DataPath, "user.json"), save);
        UseServerData("{\"activities\":[]}");
        StartGame();
        return UserInfo.Current;
    }

    /// <summary>
    /// Returns the bar's IsActive, then the gold view's x scale, then the star view's x scale. In
    /// the asserts, "0" is a collapsed view and "1" a shown one. Five frames run first so the
    /// values reflect the state after those frames.
    /// </summary>
    private static string[] Shown(UserInfo info)
    {
        RunFrames(5);
        return new[] { info.IsActive + "", info.goldView.transform.localScale.x + "", info.starView.transform.localScale.x + "" };
    }

    [Fact]
    public void StartShowsTheSavedUserAndGoldPlusOpensTheShop()
    {
        UserInfo info = Start();

        // The plus button next to gold is active after start, and clicking it opens a
        // DiamondShopBox, which the test finds by object name.
        Assert.True(info.goldPlusView.activeSelf);
        Assert.Equal(new[] { "300", "12", "4" }, new[] { info.goldPropertyView.label.text, info.starPropertyView.label.text, info.energyPropertyView.label.text });
        info.OnGoldPlusClick();
        Assert.NotNull(GameObject.Find("DiamondShopBox"));
    }

    [Fact]
    public void LatestParamsWinVisitHidesAndDelayInfoKeepsItemShown()
    {
        UserInfo info = Start();
        UserInfoParams none = new UserInfoParams(false), all = new UserInfoParams(true);
        info.Show(none);
        info.Show(all);
        info.Show(none);
        // After Show(none), Show(all), Show(none) the bar is inactive with both views at scale 0,
        // so only the last Show counts.
        Assert.Equal(new[] { "False", "0", "0" }, Shown(info));
        // A Hide with a fresh true instance leaves the bar hidden; only the following Hide(none)
        // brings it back with both views at scale 1.
        info.Hide(new UserInfoParams(true));
        Assert.Equal(new[] { "False", "0", "0" }, Shown(info));
        info.Hide(none);
        Assert.Equal(new[] { "True", "1", "1" }, Shown(info));
        info.Hide(all);

        // A visit hides the bar once the status reaches Visit after ten frames.
        HopEnvController.Current.StartVisit("");
        RunFrames(10);
        Assert.Equal(HopEnvStatus.Visit, HopEnvController.Current.Status);
        Assert.Equal(new[] { "False", "0", "0" }, Shown(info));
        // A never-expiring gold hold of 5 makes the bar active with gold at scale 1 while star
        // stays at 0, so only the held item shows during a visit.
        PropertyViewDelayInfo<int> held = info.goldPropertyView.AddDelayInfo(float.MaxValue, 5);
        Assert.Equal(new[] { "True", "1", "0" }, Shown(info));
        info.goldPropertyView.RemoveDelayInfo(held);
        HopEnvController.Current.FinishedVisit();
        RunFrames(10);
        Assert.Equal(new[] { "True", "1", "1" }, Shown(info));
    }

    [Fact]
    public void HeldValuesShowOnceRemovedOrTimedOut()
    {
        UserInfo info = Start();
        GameManager.Instance.User.AddCash(50, TrackGotSource.Cheat);
        // The model holds 300 + 50 = 350. A hold of 50 that never expires and one of 20 for 1
        // second leave the label at 350 - 50 - 20 = 280.
        PropertyViewDelayInfo<int> held = info.goldPropertyView.AddDelayInfo(float.MaxValue, 50, true);
        info.goldPropertyView.AddDelayInfo(1f, 20, true);
        Assert.Equal("280", info.goldPropertyView.label.text);
        info.goldPropertyView.RemoveDelayInfo(held);
        Assert.Equal("330", info.goldPropertyView.label.text);
        // By eleven frames the one-second hold has expired, so the full 350 shows.
        RunFrames(11);
        Assert.Equal("350", info.goldPropertyView.label.text);

        // Pins the clock to the current time so the unlimited-energy countdown reads exactly 60:00
        // below.
        TimeUtil.SetNowForTest(TimeUtil.UtcNow);
        EnergyPropertyBaseView energy = info.energyPropertyView;
        GameManager.Instance.User.GetAward(new SystemAwardItem(SysteItemType.Energy, null, 3), TrackGotSource.Cheat);
        energy.AddDelayInfo(float.MaxValue, new EnergyStruct(3, 0), true);
        // The model has 4 + 3 energy, but holding EnergyStruct(3, 0) keeps the label at 4.
        Assert.Equal("4", energy.label.text);
        GameManager.Instance.User.GetAward(new SystemAwardItem(SysteItemType.UnlimitEnergy, null, 3600), TrackGotSource.Cheat);
        PropertyViewDelayInfo<EnergyStruct> unlimited = energy.AddDelayInfo(float.MaxValue, new EnergyStruct(0, 3600), true);
        Assert.Equal("4", energy.label.text);
        energy.RemoveDelayInfo(unlimited);
        // Removing the unlimited hold shows the 3600-second timer as "60:00", even though the
        // 3-energy hold is still in place.
        Assert.Equal("60:00", energy.label.text);
    }

    [Fact]
    public void CountersFollowThePlayersValuesAndHeldPartsStayBack()
    {
        // An empty save starts all three counters at 0. Without holds, the labels then follow each
        // award at once.
        UserInfo info = Start("{}");
        UserModel user = GameManager.Instance.User;
        user.AddCash(90, TrackGotSource.Cheat);
        user.GetAward(new SystemAwardItem(SysteItemType.Star, null, 7), TrackGotSource.Cheat);
        user.GetAward(new SystemAwardItem(SysteItemType.Energy, null, 3), TrackGotSource.Cheat);
        Assert.Equal(new[] { "90", "7", "3" }, new[] { info.goldPropertyView.label.text, info.starPropertyView.label.text, info.energyPropertyView.label.text });

        GameManager.Instance.GotoLevelScene(new LevelStatus(user, 1, LevelGroupType.Main));
        RunFrames(1);
        PopupPanelManager.Current.ShowMorePropBuyBox(new PropBuyInfo { type = (int)SysteItemType.Prop, id = 1 });
        RunFrames(5);
        // Buying the prop in the level's buy box drops the gold label to 0.
        Object.FindObjectOfType<MorePropBuyPanel>().OnBuyItem();
        Assert.Equal("0", info.goldPropertyView.label.text);
        // The hold is added before the cash arrives, so the +40 stays hidden until it is removed.
        PropertyViewDelayInfo<int> held = info.goldPropertyView.AddDelayInfo(float.MaxValue, 40, true);
        user.AddCash(40, TrackGotSource.Cheat);
        Assert.Equal("0", info.goldPropertyView.label.text);
        info.goldPropertyView.RemoveDelayInfo(held);
        Assert.Equal("40", info.goldPropertyView.label.text);
    }

    /// <summary>
    /// 90000 s (25 h) rounds up to "2 days" and 3601 s to "2 hours". Exactly 3600 s stays in
    /// minutes:seconds as "60:00", and 125 s is "02:05".
    /// </summary>
    [Theory]
    [InlineData(90000, "2 days")]
    [InlineData(3601, "2 hours")]
    [InlineData(3600, "60:00")]
    [InlineData(125, "02:05")]
    public void FormatUnlimitedTimeRoundsUpPastAnHourOrDay(int seconds, string text)
    {
        Assert.Equal(text, UserInfo.FormatUnlimitedTime(seconds));
    }
}
