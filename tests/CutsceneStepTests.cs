/*
 * Checks cutscene steps that act on game panels. A played cutscene prefab runs the steps on it and
 * on its child before CutsceneFinishEvent fires, and a stopped one runs none. Single steps
 * executed directly leave alone any panel that is not open. ListenSkins records each skin id
 * reported by the skin panel event, so the tests can see whether a move-to-skin step reached a
 * panel.
 */
using System.Collections.Generic;
using CinemaDirector;
using MTUnity;
using UnityEngine;
using Xunit;

public class CutsceneStepTests : TestEnv
{
    private readonly List<string> _skins = new List<string>();

    private void ListenSkins()
    {
        EventManager.RegisterEvent<string, SkinCustomizePanelEntry>(SkinCustomizePanel.UpdateEditerSkinEvent, (id, e) => _skins.Add(id));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PlayedCutsceneRunsItsStepsBeforeItFinishesAndAStoppedOneNone(bool stop)
    {
        UserModel user = StartGame().User;
        int cash = user.Cash;
        new GameObject("SkinCustomizePanel").AddComponent<SkinCustomizePanel>();
        ListenSkins();
        // Packs the cash gained, the skin ids joined by commas and whether the skin panel is gone
        // into one string, so a single comparison covers every effect.
        string State() => (user.Cash - cash) + " " + string.Join(",", _skins) + " " + (SkinCustomizePanel.Current == null);
        string seen = null;
        // Snapshots the state at the moment the cutscene reports finished; it stays null if that
        // never happens.
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, (c, t) => seen = State());
        GameObject prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Cutscenes/Steps.prefab");
        // Steps go on the loaded prefab itself and on a child object, so both levels of the
        // hierarchy are exercised.
        prefab.AddComponent<ProjectUserModelAddCashEvent>().num = 50;
        GameObject child = new GameObject("child");
        child.transform.SetParent(prefab.transform, false);
        child.AddComponent<ProjectSkinCustomizePanelMoveToSkinEvent>().skinIndex = 2;
        child.AddComponent<ProjectSkinCustomizePanelCloseEvent>();

        CutsceneManager.Current.Play("Cutscenes/Steps.prefab", CutsceneStartType.Event);
        // Stopping right after Play must prevent every step: no cash, an empty skin list (hence
        // the double space) and the panel still open.
        if (stop)
            CutsceneManager.Current.StopAllCutScene();
        RunFrames(2);

        Assert.Equal(stop ? null : "50 2, True", seen);
        Assert.Equal(stop ? "0  False" : "50 2, True", State());
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void StepsActOnlyOnWhatIsOpen(bool open, bool show)
    {
        StartGame();
        ListenSkins();
        GameObject content = new GameObject("content");
        // Content starts as the opposite of show, so a step that applies show is visible as a
        // change.
        content.SetActive(!show);
        if (open)
        {
            new GameObject("MailBoxUI").AddComponent<MailBoxUI>();
            new GameObject("entry").AddComponent<HopUIMailBoxEntry>().content = content;
        }
        GameObject go = new GameObject("steps");
        go.AddComponent<ProjectCloseMailBoxEvent>().Execute();
        ProjectHopUIMailBoxEntryAnimEvent entry = go.AddComponent<ProjectHopUIMailBoxEntryAnimEvent>();
        entry.show = show;
        entry.Execute();
        // No SkinCustomizePanel exists here, so these two steps must raise no skin event.
        go.AddComponent<ProjectSkinCustomizePanelMoveToSkinEvent>().Execute();
        go.AddComponent<ProjectSkinCustomizePanelCloseEvent>().Execute();
        RunFrames(1);

        Assert.Null(Object.FindObjectOfType<MailBoxUI>());
        // Only when the entry exists does show reach content; without the entry, content keeps its
        // starting state of !show.
        Assert.Equal(open == show, content.activeSelf);
        Assert.Empty(_skins);
    }

    [Fact]
    public void TimeSpeedUpStepShowsOneBoxHoldingItsId()
    {
        StartGame();
        ProjectTimeSpeedUpShowEvent step = new GameObject("step").AddComponent<ProjectTimeSpeedUpShowEvent>();
        step.id = "t1";
        step.Execute();
        RunFrames(1);

        PlainPopupBox box = Object.FindObjectOfType<PlainPopupBox>();
        Assert.Equal("TimeSpeedUpBox", box.name);
        Assert.Equal("t1", box.info);
    }
}
