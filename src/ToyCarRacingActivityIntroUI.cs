/*
 * Intro popup for players who have not joined the event. It closes itself if the event model is
 * missing or closed and keeps a countdown label current. On Join it records a tracking event and
 * hands over to the team selection panel.
 */
using MTUnity.Actions;
using MTUnity.UI;
using UnityEngine;
using UnityEngine.UI;

public class ToyCarRacingActivityIntroUI : PopupPanel
{
    public Text timeLabel = null;

    private ActivityUserModel _userModel;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.ToyCarEvent);
        // Closing through OnCloseBtnClicked also sends the close tracking event.
        if (_userModel == null || _userModel.isClosed)
        {
            this.OnCloseBtnClicked();
            return;
        }
    }

    /// <summary>
    /// Starts at 0, so the label is first written once timeLeft differs from 0.
    /// </summary>
    private double _lastTimeLeft;
    private void Update()
    {
        if (timeLabel != null && _userModel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideToyCarRacingActivityIntroUI(this);
    }

    public void OnCloseBtnClicked()
    {
        // The panel's open data must be a bool; it chooses the first tracking argument. The second
        // argument is "2" for close and "1" for join.
        Tracker.Instance.TrackToyCarPanel(((bool)_popupPanelAnimInfo.data) ? "0" : "1", "2", MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
        this.ClosePanel();
    }

    public void OnJoinBtnClicked()
    {
        Tracker.Instance.TrackToyCarPanel(((bool)_popupPanelAnimInfo.data) ? "0" : "1", "1", MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
        this.ClosePanel();
        PopupPanelManager.Current.ShowToyCarRacingActivitySelectTeamUI();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape closes the panel here and reports the key as handled.
        this.ClosePanel();
        return true;
    }

}
