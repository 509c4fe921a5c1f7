/*
 * Covers the daily coin sale and the ducks gift offer with the clock pinned by
 * TimeUtil.SetNowForTest. Start writes a save with cash, level and install time, serves an
 * activity list and starts the game. Later steps move the clock, restart the engine after
 * SaveData, or re-enter the map so the promotions check again. The constructor resets both
 * promotion singletons and Dispose resets the daily one. Pay forces the store's answer before
 * buying.
 */
using System;
using System.IO;
using MTUnity.Purchase;
using MTUnity.Utils;
using UnityEngine;
using Xunit;

public class PromotionTests : TestEnv
{
    /// <summary>
    /// The ducks activity ends exactly one day after NowSeconds (1893585600 − 1893499200 = 86400),
    /// so moving the clock two days on ends it.
    /// </summary>
    private const string Ducks = "{\"activities\":[{\"activityID\":301,\"type\":\"DailyEvent_Ducks\",\"startAt\":1700000000,\"endAt\":1893585600,\"duration\":1440}]}";
    private const long NowSeconds = 1893499200;
    private static readonly DateTime Now = DateTimeOffset.FromUnixTimeSeconds(NowSeconds).UtcDateTime;
    private static PromotionDaily Daily { get { return PromotionDaily.Instance; } }

    public PromotionTests()
    {
        Daily.Reset();
        PromotionFindDucks.Instance.Reset();
    }

    public override void Dispose()
    {
        base.Dispose();
        Daily.Reset();
    }

    // A save at the level, installed days ago, with the coins and any further keys.
    private void Start(int cash = 120, int days = 5, int level = 15, string more = "", string server = "{\"activities\":[]}")
    {
        TimeUtil.SetNowForTest(Now);
        // installTime is days × 86400 seconds before now; the default 5 days puts it 432000
        // seconds back. The extra keys in more are spliced in before the closing brace.
        File.WriteAllText(Path.Combine(DataPath, "user.json"), "{\"cash\":" + cash + ",\"levelStatus\":{\"level\":" + level + "},\"installTime\":" + (NowSeconds - days * 86400) + more + "}");
        UseServerData(server);
        StartGame();
        RunFrames(20);
    }

    private static T Box<T>() where T : PlainPopupBox
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    private static void Pay(string iapId, bool paid = true)
    {
        // Two frames after the purchase call, the promotion has already reacted to the forced
        // answer.
        MTPurchaseManager.AnswerPaidForTest = paid;
        MTPurchaseManager.Instance.PurchaseItem(iapId, "test", null);
        RunFrames(2);
    }

    [Fact]
    public void DailySaleOpensPopsOnceIsReadBackAndComesAgainOnTheNextMapEntry()
    {
        Start();
        Assert.Equal("coinsale199", Daily.CurrentGift.iapKey);
        // A fresh sale lasts 7200 seconds from Now.
        Assert.Equal(7200, Daily.GetCurrentGiftLeftTime());
        Assert.Same(Daily.CurrentGift, Box<CoinSaleGiftBoxPop>().info);
        GameManager.Instance.SaveData();
        EngineHost.Reset();
        TimeUtil.SetNowForTest(Now.AddSeconds(5000));
        StartGame();
        RunFrames(10);
        // After 5000 seconds and a restart, the same gift is read back with 7200 − 5000 = 2200
        // seconds left and does not pop again.
        Assert.Equal(new object[] { "coinsale199", 2200, null }, new object[] { Daily.CurrentGift.iapKey, Daily.GetCurrentGiftLeftTime(), Box<CoinSaleGiftBoxPop>() });
        // Past the gift and its interval the unregistered check waits for the next map entry.
        TimeUtil.SetNowForTest(Now.AddSeconds(21601));
        RunFrames(10);
        Assert.Equal(0, Daily.GetCurrentGiftLeftTime());
        GameManager.Instance.GotoMapScene();
        RunFrames(20);
        // Entering the map 21601 seconds on starts a fresh 7200-second gift of the same key and
        // shows its box.
        Assert.Equal(new object[] { "coinsale199", 7200 }, new object[] { Daily.CurrentGift.iapKey, Daily.GetCurrentGiftLeftTime() });
        Assert.NotNull(Box<CoinSaleGiftBoxPop>());
    }

    /// <summary>
    /// Each row breaks one condition of the default save: 600 coins instead of 120, 2 install days
    /// instead of 5, or level 9 instead of 15. A left time of -1 means no gift.
    /// </summary>
    [Theory]
    [InlineData(600, 5, 15)]
    [InlineData(120, 2, 15)]
    [InlineData(120, 5, 9)]
    public void NoDailySaleForRichNewOrLowLevelPlayers(int cash, int days, int level)
    {
        Start(cash, days, level);
        Assert.Equal(-1, Daily.GetCurrentGiftLeftTime());
        Assert.Null(Box<CoinSaleGiftBoxPop>());
    }

    [Theory]
    [InlineData(2, 120, "coinsale499")]
    [InlineData(2, 600, null)]
    [InlineData(0, 120, "coinsale199")]
    public void UnboughtSaleStepsDownUnlessCoinsReachTheGift(int lastGrade, int cash, string gift)
    {
        // A NextGiftTime of 1 is long past, so the check runs at start. An unbought grade 2 with
        // 120 coins steps down to coinsale499, 600 coins give no gift, and grade 0 stays at
        // coinsale199.
        Start(cash, more: ",\"DiamondGift_NextGiftTime\":1,\"DiamondGift_lastIap\":{\"grade\":" + lastGrade + "}");
        Assert.Equal(gift, Daily.CurrentGift == null ? null : Daily.CurrentGift.iapKey);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OnlyAPaidGiftClosesAndPullsTheNextTimeForward(bool paid)
    {
        Start();
        TimeUtil.SetNowForTest(Now.AddSeconds(1000));
        Pay(Daily.CurrentGift.iapId, paid);
        Assert.Equal(paid, Daily.CurrentGift == null);
        // The next time is 21600 seconds after Now. Paying at +1000 pulls it forward by the 7200 −
        // 1000 = 6200 seconds the gift had left, while an unpaid answer leaves it unchanged.
        Assert.Equal(NowSeconds + 21600 - (paid ? 6200 : 0), Daily.SerializeToJson(UserDataSerializeType.Local).GetLong("DiamondGift_NextGiftTime"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PaidGiftStepsTheNextOneUpAndAPurchaseBeforeAGiftStartsDoesNotCount(bool restart)
    {
        Start();
        TimeUtil.SetNowForTest(Now.AddSeconds(1000));
        Pay(Daily.CurrentGift.iapId);
        TimeUtil.SetNowForTest(Now.AddSeconds(30000));
        if (restart)
        {
            GameManager.Instance.SaveData();
            EngineHost.Reset();
            StartGame();
        }
        GameManager.Instance.GotoMapScene();
        RunFrames(20);
        // After paying for coinsale199, the gift at +30000 is the higher coinsale499, with or
        // without a restart in between.
        Assert.Equal("coinsale499", Daily.CurrentGift.iapKey);
        TimeUtil.SetNowForTest(Now.AddSeconds(30000 + 21601));
        GameManager.Instance.GotoMapScene();
        RunFrames(20);
        // That coinsale499 gift is left unbought past its interval, so the next gift goes back to
        // coinsale199.
        Assert.Equal("coinsale199", Daily.CurrentGift.iapKey);
    }

    [Fact]
    public void DucksOfferComesAfterAPlayedMainLevelOnceADayBeforeTheDailySaleThenTheMotherGiftAndEndsWithTheEvent()
    {
        Start(600, server: Ducks);
        // Closes the ducks main panel, which opened on start, by message.
        GameObject.Find("MapScene/uiRoot/BoxHolder/FindDucksActivityMainUI").SendMessage("OnClose");
        GameManager game = GameManager.Instance;
        game.GotoMapScene();
        RunFrames(20);
        // Re-entering the map before any main level has been played shows no ducks offer.
        Assert.Null(Box<FindDucksGiftBox>());
        game.GotoLevelScene(new LevelStatus(game.User, 15, LevelGroupType.Main));
        ActivityManager.Instance.OnLevelStart();
        // Cash goes from 600 to 100 during the started main level, before the return to the map.
        game.User.ReduceCash(500, UseCashSourceType.PropBuy, "");
        game.GotoMapScene();
        RunFrames(20);
        // The open ducks offer comes first and stops the daily sale's check.
        Assert.Equal("littleduck499", ((DiamondPayItem)Box<FindDucksGiftBox>().info).iapKey);
        Assert.Null(Daily.CurrentGift);
        Box<FindDucksGiftBox>().OnClose();
        game.GotoMapScene();
        RunFrames(20);
        // Once closed, the offer does not pop again on the next map entry.
        Assert.Null(Box<FindDucksGiftBox>());
        Pay(PromotionFindDucks.Instance.CurrentGift.iapId);
        game.GotoMapScene();
        RunFrames(20);
        // Paying for the first ducks gift makes the next one motherduck1199.
        Assert.Equal("motherduck1199", PromotionFindDucks.Instance.CurrentGift.iapKey);
        Box<FindDucksGiftBox>().OnClose();
        TimeUtil.SetNowForTest(Now.AddDays(2));
        RunFrames(30);
        // Two days on, past the event's end, the ducks gift is gone and its saved purchase state
        // is 0; the next map entry starts the daily sale.
        Assert.Equal(new object[] { null, 0 }, new object[] { PromotionFindDucks.Instance.CurrentGift, PlayerPrefs.GetInt("PromotionFindDucks.PurchaseState") });
        game.GotoMapScene();
        RunFrames(20);
        Assert.Equal("coinsale199", Daily.CurrentGift.iapKey);
    }
}
