/*
 * Checks OpenGiftView, the box that reveals reward items. Shown lists the counts of the item views
 * under it, sorted as text. Each OnMainContentClick tap moves the view on until it closes and
 * raises its closed event. One test reaches the view through a closed balloon event reloaded from
 * an edited save; the other shows it directly with a mixed award list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RewardBoxTests : TestEnv
{
    private static OpenGiftView View { get { return Object.FindObjectOfType<OpenGiftView>(); } }

    private static string[] Shown(OpenGiftView view)
    {
        // Sorted so creation order does not matter; as text, x30 sorts before x5 because '3' comes
        // before '5'.
        return view.GetComponentsInChildren<SystemAwardItemView>().Select(v => v.numText.text).OrderBy(t => t).ToArray();
    }

    [Fact]
    public void ClosedBalloonInPeriodTwoGivesItsRankAwardsThroughTheBox()
    {
        UseServerData("{\"activities\":[{\"activityID\":201,\"type\":\"DailyEvent_Balloon_A\",\"startAt\":1700000000,\"endAt\":4102444800,\"duration\":1440,\"task\":\"\"}],\"robots\":[{\"name\":\"Anna\",\"headIcon\":\"k5_portrait\",\"score\":12}]}");
        StartGame().SaveData();
        EngineHost.Reset();
        string userFile = Path.Combine(DataPath, "user.json");
        // Edits the saved JSON text so the next start loads the balloon event in period 2 with 35
        // bombs and base awards already taken. The server then lists no activities, leaving the
        // event closed.
        File.WriteAllText(userFile, File.ReadAllText(userFile).Replace("\"period\":0", "\"period\":2").Replace("\"bombCount\":0", "\"bombCount\":35").Replace("\"hasGotBaseAwards\":false", "\"hasGotBaseAwards\":true"));
        UseServerData("{\"activities\":[]}");

        int cash = StartGame().User.Cash;
        RunFrames(30);
        Assert.Equal(new[] { "x300", "x7200" }, Shown(View));
        View.OnMainContentClick(null);
        RunFrames(20);

        Assert.Null(View);
        // Cash rises by exactly the 300 shown, and the balloon panel is open after the box closes.
        Assert.Equal(cash + 300, GameManager.Instance.User.Cash);
        Assert.Equal("300", UserInfo.Current.goldPropertyView.label.text);
        Assert.NotNull(Object.FindObjectOfType<BalloonActivityMainUI>());
    }

    [Fact]
    public void BoxShowsOtherAwardsFirstThenEachSkinAndClosesOnTheLastTap()
    {
        StartGame();
        var closed = new List<RewardBoxSourceType>();
        MTUnity.EventManager.RegisterEvent<RewardBoxSourceType>(OpenGiftView.OPEN_GIFT_VIEW_CLOSED, closed.Add);
        GameObject box = Object.Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(BalloonActivityController.TREASTURE_BOX_PREFAB));
        var awards = new List<SystemAwardItem> { new SystemAwardItem(SysteItemType.Diamond, null, 30), new SystemAwardItem(SysteItemType.Skin, "k5", 1), new SystemAwardItem(SysteItemType.Energy, null, 5) };
        PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(awards, box.transform, null, null, null));
        RunFrames(8);

        OpenGiftView view = View;
        Assert.Equal("x5", view.itemPerfab.numText.text);
        Assert.Equal(new[] { "x30", "x5" }, Shown(view));
        // The first tap leaves the same items. The second tap shows the skin alone as x1, and the
        // third closes the view.
        view.OnMainContentClick(null);
        RunFrames(10);
        Assert.Equal(new[] { "x30", "x5" }, Shown(view));
        view.OnMainContentClick(null);
        RunFrames(20);
        Assert.Equal(new[] { "x1" }, Shown(view));
        view.OnMainContentClick(null);
        RunFrames(20);

        Assert.Null(View);
        // The closed event fired once, with BalloonActivity as its source.
        Assert.Equal(new[] { RewardBoxSourceType.BalloonActivity }, closed);
    }
}
