/*
 * Main popup for the beach activity. It plays the Spine deco "in", "still" and "out" animations
 * with its show and hide effects, and it displays the remaining activity time. It closes itself
 * when the time runs out or when no user model is cached. The OK button hides the panel and enters
 * the map, tracked as "2"; a plain close is tracked as "1".
 */
using UnityEngine;
using UnityEngine.UI;

using MTUnity;
using Spine.Unity;

public class BeachActivityMainUI : PopupPanel
{
    public SkeletonGraphic decoL = null;
    public SkeletonGraphic decoR = null;
    public Text timeLabel = null;

    public static BeachActivityMainUI instance { get; private set; }
    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        ShowDecos();

        // The user model is only fetched here. Update closes the panel whenever this is still
        // null.
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.Summer_Event_A);

        Tracker.Instance.TrackBeachPartyPanel("0");
    }

    private void ShowDecos()
    {
        // Each deco plays "in" once, then switches to "still" on completion. The handler
        // unsubscribes itself, or HideDecos does, so the later "out" animation does not restart
        // "still".
        decoL.AnimationState.SetAnimation(0, "in", false);
        decoL.AnimationState.Complete += OnDecoLShowComplete;

        decoR.AnimationState.SetAnimation(0, "in", false);
        decoR.AnimationState.Complete += OnDecoRShowComplete;
    }

    private void OnDecoLShowComplete(Spine.TrackEntry trackEntry)
    {
        decoL.AnimationState.Complete -= OnDecoLShowComplete;
        decoL.AnimationState.SetAnimation(0, "still", false);
    }

    private void OnDecoRShowComplete(Spine.TrackEntry trackEntry)
    {
        decoR.AnimationState.Complete -= OnDecoRShowComplete;
        decoR.AnimationState.SetAnimation(0, "still", false);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        HideDecos();
    }

    private void HideDecos()
    {
        // Handlers are removed before "out" starts, so a pending "in" completion cannot switch the
        // decos back to "still".
        decoL.AnimationState.Complete -= OnDecoLShowComplete;
        decoR.AnimationState.Complete -= OnDecoRShowComplete;
        decoL.AnimationState.SetAnimation(0, "out", false);
        decoR.AnimationState.SetAnimation(0, "out", false);
    }

    /// <summary>
    /// Starts at -1 so the first Update with a model always writes the label.
    /// </summary>
    double _lastTimeLeft = -1;
    private ActivityUserModel _userModel = null;
    private void Update()
    {
        if (_userModel == null)
        {
            // The IsHiding check keeps ClosePanel, and its tracking call, from firing again on
            // every frame while the panel hides.
            if (!IsHiding()) ClosePanel();
            return;
        }

        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;

            // Runs only when the value changes, so a time of zero or less closes the panel once.
            if (_lastTimeLeft <= 0)
            {
                this.ClosePanel();
            }
        }
    }

    public void OnOkBtnClocked()
    {
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
        // Hides this panel first, then raises the same map-entry event that the map entry button
        // uses.
        EventManager.ExecuteEvent("EnteryBeachActivityMap");

        Tracker.Instance.TrackBeachPartyPanel("2");
    }

    public void ClosePanel()
    {
        Tracker.Instance.TrackBeachPartyPanel("1");
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        
        this.ClosePanel();
        return true;
    }
}
