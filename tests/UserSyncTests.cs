/*
 * Tests for choosing between a local and a server save, and for start-time version mail and
 * new-prop claims. Start can simulate a new process: it quits and resets the engine and sets
 * UserSyncChooseBox's private static _serverLevel back to -1 by reflection, which a reset does not
 * do. Log messages are collected in _logs, and several asserts check those lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MTUnity;
using UnityEngine;
using Xunit;

public class UserSyncTests : TestEnv
{
    /// <summary>
    /// Server save at level 31 with 1200 cash and star base 45; a fresh local save reads 1/0/0.
    /// </summary>
    private const string ServerSave = "{\"save\":{\"cash\":1200,\"levelStatus\":{\"level\":31},\"starInfo\":{\"base\":45}}}";
    private readonly List<string> _logs = new List<string>();

    public UserSyncTests()
    {
        // xUnit builds a new instance per test, so the choose box's static data is reset before
        // each one.
        UserSyncChooseBox.ResetData();
    }

    // A new start in a new process: what the last one saved stays, in-memory state does not.
    private GameManager Start(bool again = false)
    {
        if (again)
        {
            EngineHost.Quit();
            EngineHost.Reset();
            typeof(UserSyncChooseBox).GetField("_serverLevel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }
        Application.logMessageReceived += (condition, stackTrace, type) => _logs.Add(condition);
        GameManager game = StartGame();
        RunFrames(10);
        return game;
    }

    private static string Triple(UserModel user)
    {
        return user.LevelStatus.Level + "/" + user.Cash + "/" + user.StarInfo.Star;
    }

    [Theory]
    [InlineData(true, "31/1200/45")]
    [InlineData(false, "1/0/0")]
    public void ServerSaveIsOfferedOnceAndTheConfirmedSideKept(bool server, string kept)
    {
        UseServerData(ServerSave);
        GameManager game = Start();
        HopEnvController map = HopEnvController.Current;
        UserSyncChooseBox box = Object.FindObjectOfType<UserSyncChooseBox>();
        // The box lists server values first and then local ones.
        Assert.Equal("31/1200/45/1/0/0", string.Join("/", box.serverLevelNum.text, box.serverGoldNum.text, box.serverStarNum.text, box.localLevelNum.text, box.localGoldNum.text, box.localStarNum.text));

        if (server)
            box.OnServer();
        else
            box.OnLocal();
        RunFrames(10);
        UserSyncConfirmBox confirm = Object.FindObjectOfType<UserSyncConfirmBox>();
        // The first OK, with nothing typed, keeps the confirm box open and changes no values.
        confirm.OnOK();
        RunFrames(10);
        Assert.True(confirm.IsShown());
        Assert.Equal("1/0/0", Triple(game.User));

        // Typing "ok" enables the OK button; the second OK closes the choice and applies the
        // chosen save.
        confirm.input.text = "ok";
        confirm.OnValueChanged("ok");
        Assert.True(confirm.okButton.interactable);
        confirm.OnOK();
        RunFrames(30);
        Assert.False(box.IsShown());
        Assert.Equal(kept, Triple(game.User));
        // Taking the server save replaces the map controller, while keeping the local save keeps
        // it.
        Assert.Equal(server, map != HopEnvController.Current);

        // After a restart the box is not offered again and the kept values remain.
        game = Start(true);
        Assert.Null(Object.FindObjectOfType<UserSyncChooseBox>());
        Assert.Equal(kept, Triple(game.User));
    }

    [Theory]
    [InlineData("{\"save\":{\"cash\":0,\"levelStatus\":{\"level\":1},\"starInfo\":{\"base\":0}}}")]
    [InlineData("{}")]
    [InlineData(null)]
    public void NoBoxForAnEqualSaveOrNone(string serverData)
    {
        // With null, no server data is set at all.
        if (serverData != null)
            UseServerData(serverData);
        Start();
        Assert.Null(Object.FindObjectOfType<UserSyncChooseBox>());
    }

    [Fact]
    public void VersionUpdateMailOnce()
    {
        // Stored version 0 makes the version-update mail due, giving reward list {1}.
        PlayerPrefs.SetInt("MailManager.GameVersion", 0);
        PlayerPrefs.Save();
        GameManager game = Start();
        Assert.Equal(new[] { 1 }, game.User.VersionRewardsList);

        Start(true);
        // Across both starts the mail is logged exactly once.
        Assert.Single(_logs, "MailManager: local mail 1");
    }

    [Theory]
    [InlineData(7, false, "prop 1 of type 1 x3")]
    [InlineData(7, true, "prop 1 of type 1 x3")]
    [InlineData(8, false, "prop 1 of type 2 x3")]
    [InlineData(9, false, null)]
    public void NewPropClaimedOnceBackFromALevel(int level, bool visit, string claim)
    {
        // A passed level 7 or 8 offers prop 1 of type 1 or type 2, times 3; level 9 offers none.
        File.WriteAllText(Path.Combine(DataPath, "user.json"), "{\"levelStatus\":{\"level\":" + level + ",\"isLastPass\":true}}");
        GameManager game = Start();
        game.GotoLevelScene(game.User.LevelStatus);
        RunFrames(1);
        System.Action toVisit = () => HopEnvController.Current.Status = HopEnvStatus.Visit;
        // Setting Visit when the map finishes its init defers the claim box. The test checks that
        // nothing was shown, then returns the map to Normal.
        if (visit)
            EventManager.RegisterEvent(HopEnvController.InitFinishedEvent, toVisit);
        game.GotoMapScene();
        RunFrames(20);
        if (visit)
        {
            EventManager.UnregisterEvent(HopEnvController.InitFinishedEvent, toVisit);
            Assert.DoesNotContain(_logs, l => l.Contains("PropClaimBox"));
            HopEnvController.Current.Status = HopEnvStatus.Normal;
            RunFrames(5);
        }
        game.GotoMapScene();
        RunFrames(20);
        // After the second return from the level, at most one claim log exists, so a claim is
        // shown once and never repeated.
        Assert.Equal(claim == null ? new string[0] : new[] { "PopupPanelManager: show PropClaimBox: " + claim }, _logs.FindAll(l => l.Contains("PropClaimBox")));
    }
}
