/*
 * Tests the home map through HopEnvController: boxes pausing the map, visits to other users, map
 * changes and the world map's locked points. Friends serves one friend, mm_1, and a second user,
 * fb_2, both with 7 cash, so a visit shows up as the cash on MapManager's user. OpenIsland writes
 * a user.json with Task_OpenIsland active and must run before StartGame, so that the save is
 * loaded with the island open.
 */
using System.IO;
using System.Linq;
using MTUnity;
using UnityEngine;
using Xunit;

public class HomeMapTests : TestEnv
{
    private const string Friends = "{\"friends\":[{\"id\":\"mm_1\",\"type\":\"MM\"}],\"users\":{\"mm_1\":{\"cash\":7},\"fb_2\":{\"cash\":7}}}";

    private static HopEnvController Env
    {
        get { return HopEnvController.Current; }
    }

    private void OpenIsland()
    {
        File.WriteAllText(Path.Combine(DataPath, "user.json"), "{\"tasks\":{\"Task_OpenIsland\":\"Active\"}}");
    }

    private static WorldMapBox ShowWorldMap()
    {
        GameObject.Find("PopupPanelManager").SendMessage("ShowWorldMap");
        RunFrames(10);
        return Object.FindObjectOfType<WorldMapBox>();
    }

    private static void AssertMapRuns(bool runs)
    {
        // A running map is in Normal status with an operable camera and no pause; an open box
        // keeps the status Normal but stops both the camera and the map.
        Assert.Equal(HopEnvStatus.Normal, Env.Status);
        Assert.Equal(runs, Env.mapCamera.Operable);
        Assert.Equal(!runs, MapManager.Current.IsPause());
    }

    [Fact]
    public void MapStartsRunningAndABoxPausesItUntilItCloses()
    {
        StartGame();
        AssertMapRuns(true);

        WorldMapBox box = ShowWorldMap();
        AssertMapRuns(false);
        box.OnClickBackBtn();
        RunFrames(10);
        AssertMapRuns(true);
    }

    [Theory]
    [InlineData("mm_1", VisitFriendType.DefaultFriend, HopEnvStatus.None, HopEnvStatus.Normal)]
    [InlineData("fb_2", VisitFriendType.ServerRandom, HopEnvStatus.Editer, HopEnvStatus.Editer)]
    public void VisitShowsTheUserAndFinishRestoresTheOwn(string id, VisitFriendType type, HopEnvStatus back, HopEnvStatus after)
    {
        UseServerData(Friends);
        GameManager game = StartGame();

        // mm_1 is in the friends list, so it is visited as DefaultFriend; fb_2 is only a user, so
        // it counts as ServerRandom.
        GameObject.Find("MapScene").SendMessage("StartVisit", id);
        RunFrames(5);
        Assert.Equal(HopEnvStatus.Visit, Env.Status);
        Assert.Equal(type, Env.VisitFriendType);
        Assert.Equal(7, MapManager.Current.User.Cash);

        // VisitBackStatus picks the status after the visit: None gives Normal, and Editer stays
        // Editer.
        Env.VisitBackStatus = back;
        Env.FinishedVisit();
        RunFrames(5);
        Assert.Same(game.User, MapManager.Current.User);
        Assert.Equal(after, Env.Status);
        Assert.False(Env.IsVisitAction);
    }

    [Fact]
    public void UnknownVisitShowsTheDisconnectBoxAndAFakeKeyVisitsALocalHome()
    {
        UseServerData(Friends);
        StartGame();

        // An id with no user data shows the disconnect box and starts no visit.
        Env.StartVisit("nobody");
        RunFrames(5);
        Assert.NotNull(GameObject.Find("NetworkDisconnectivityBox"));
        Assert.False(Env.IsVisitAction);

        Env.SetFakeSkinKey("skin");
        // With a fake skin key set, an empty id visits a local home as LocalRandom.
        Env.StartVisit(string.Empty);
        RunFrames(5);
        Assert.Equal(HopEnvStatus.Visit, Env.Status);
        Assert.Equal(VisitFriendType.LocalRandom, Env.VisitFriendType);
    }

    [Fact]
    public void ChangeMapToIslandFinishesWithOneMap()
    {
        StartGame();
        int finished = 0;
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, () => finished++);

        // ChangeMap switches even though the island was never opened, leaving exactly one finish
        // event and one MapManager.
        Env.ChangeMap("Island");
        RunFrames(10);

        Assert.Equal(1, finished);
        Assert.Single(EngineHost.RootObjects, g => g.GetComponent<MapManager>() != null);
        Assert.Equal(MapType.Island, GameManager.Instance.User.CurrentMap);
    }

    [Fact]
    public void CanEnterMapOnlyAnOpenKnownMap()
    {
        StartGame();
        int tips = 0;

        // An unknown name is refused; the locked Island is refused and calls the tip callback
        // once; the open House is allowed without a tip.
        Assert.False(Env.CanEnterMap("Nowhere"));
        Assert.False(Env.CanEnterMap("Island", true, () => tips++));
        Assert.Equal(1, tips);
        Assert.True(Env.CanEnterMap("House", true, () => tips++));
        Assert.Equal(1, tips);
    }

    [Theory]
    [InlineData(false, "Island", true, MapType.House)]
    [InlineData(false, "House", false, MapType.House)]
    [InlineData(true, "Island", false, MapType.Island)]
    public void WorldMapPointClickFollowsItsLock(bool islandOpen, string point, bool tip, MapType map)
    {
        if (islandOpen)
        {
            OpenIsland();
        }
        StartGame();
        WorldMapBox box = ShowWorldMap();
        // Points are ordered House then Island, so index 1 is the island and its lock tip.
        Assert.Equal(new[] { "House", "Island" }, box._worldMapPoints.Select(p => p.name));

        GameObject.Find("WorldMapBox/" + point + "/animParent").SendMessage("OnClick");
        RunFrames(5);

        // Clicking the locked Island shows its tip and keeps the box open; clicking House, the
        // current map, closes the box; clicking an open Island closes it and changes the map.
        Assert.Equal(tip, box._worldMapPoints[1].lockTips.gameObject.activeSelf);
        Assert.Equal(tip, box.IsShown() && !box.IsHiding());
        Assert.Equal(map, GameManager.Instance.User.CurrentMap);
    }

    [Fact]
    public void NewlyOpenedIslandPlaysItsUnlockOnce()
    {
        OpenIsland();
        StartGame();
        // The new-task event marks the island as just unlocked: the first world map plays
        // "still_1_A", and later ones play "still_1".
        EventManager.ExecuteEvent(TaskInfo.NewTaskEvent, "Task_OpenIsland");

        WorldMapBox box = ShowWorldMap();
        Assert.Equal("still_1_A", box._worldMapPoints[1]._anim.AnimationState.GetCurrent(0).Animation.Name);
        box.OnClickBackBtn();
        RunFrames(10);
        box = ShowWorldMap();
        Assert.Equal("still_1", box._worldMapPoints[1]._anim.AnimationState.GetCurrent(0).Animation.Name);
    }
}
