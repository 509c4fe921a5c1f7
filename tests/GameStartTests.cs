/*
 * Checks game start-up on TestEnv: a first start builds a new current user on the house map along
 * with its controllers, a start after SaveData and an engine reset reloads the saved cash, and a
 * round trip to a level and back leaves one HopEnv root.
 */
using System.IO;
using MTUnity.Utils;
using Xunit;

public class GameStartTests : TestEnv
{
    [Fact]
    public void StartCreatesNewUserAndEntersTheMap()
    {
        GameManager game = StartGame();

        Assert.NotNull(game.User);
        Assert.True(game.User.CurrUser);
        Assert.True(game.IsActiveMapScene());
        Assert.NotNull(HopEnvController.Current);
        Assert.NotNull(MapManager.Current);
        Assert.NotNull(UserInfo.Current);
        Assert.Equal(MapType.House, game.User.CurrentMap);
    }

    [Fact]
    public void StartLoadsTheSavedUser()
    {
        GameManager game = StartGame();
        game.User.AddCash(250, TrackGotSource.Cheat);
        game.SaveData();
        // The reset between starts means the second start can only get the cash from saved data.
        UnityEngine.EngineHost.Reset();

        game = StartGame();

        Assert.Equal(250, game.User.Cash);
    }

    [Fact]
    public void LeavingTheMapForALevelAndBackLeavesOneMap()
    {
        GameManager game = StartGame();
        game.GotoLevelScene(new LevelStatus(game.User, 1, LevelGroupType.Main));
        game.GotoMapScene();
        RunFrames(10);

        Assert.Single(UnityEngine.EngineHost.RootObjects.FindAll(go => go.name == "HopEnv"));
        Assert.Equal(SceneType.LevelScene, game.LastSceneType);
    }
}
