/*
 * Map screen for the beach activity, shown only in the BeachPartyMap environment status. It has
 * three progress bars, one per period, whose maximum is the number of configured levels in that
 * period. InitView shows only the bar for the current period and sets its value, and OnLevelWin
 * tweens that bar to the new win count. Show and hide animations run over every UIElementEffect
 * child, and hiding waits for the longest one. The screen listens for box-overlay changes so it
 * can hide its elements while a box is present and replay the show animation when the box goes
 * away. The play button either opens the buy-energy popup or the start box for the current beach
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

using MTUnity;

public class BeachActivityMapUI : MapUIBase
{
    public MaskedProgressBar p1Progress = null;
    public MaskedProgressBar p2Progress = null;
    public MaskedProgressBar p3Progress = null;
    public Transform progressIcon = null;
    public Text timeLabel = null;
    public Text levelLabel = null;
    public GameObject levelBtn = null;

    double _lastTimeLeft = -1;
    private BeachActivityUserModel _userModel = null;

    private static BeachActivityMapUI _instance = null;
    public static BeachActivityMapUI Instance { get { return _instance; } }

    protected override void Awake()
    {
        base.Awake();

        // Takes an initial snapshot so that the overlay event reacts only to a real change in
        // whether a box is present.
        _hasBox = UIBoxOverlay.HasBox();
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);

        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);

        // Periods are indexed 0 to 2, and each bar's maximum is that period's level count from the
        // current config.
        p1Progress.MaxValue = BeachActivityConfig.Current.GetLevels(0).Count;
        p2Progress.MaxValue = BeachActivityConfig.Current.GetLevels(1).Count;
        p3Progress.MaxValue = BeachActivityConfig.Current.GetLevels(2).Count;

        _instance = this;
    }

    public override void Show()
    {
        base.Show();

        PlayShowAnimation();
    }

    /// <summary>
    /// If period is outside 0 to 2, all bars are hidden and none of them gets a value.
    /// </summary>
    public void InitView(int period, int winCount)
    {
        p1Progress.gameObject.SetActive(period == 0);
        p2Progress.gameObject.SetActive(period == 1);
        p3Progress.gameObject.SetActive(period == 2);

        if (period == 0)
        {
            p1Progress.SetValueImmedia(winCount);
        }
        else if (period == 1)
        {
            p2Progress.SetValueImmedia(winCount);
        }
        else if (period == 2)
        {
            p3Progress.SetValueImmedia(winCount);
        }

        if (_userModel != null)
        {
            // The label is 1-based and uses the model, not the parameters. For example, period 1
            // with winCount 4 shows "2-5".
            this.levelLabel.text = (_userModel.period + 1) + "-" + (_userModel.winCount + 1);
        }

        // The level button is visible only while the activity is Started.
        this.levelBtn.SetActive(Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.Summer_Event_A) == ActivityStatus.Started);
    }

    /// <summary>
    /// Uses the model's period and winCount, so the model must already hold the new win count when
    /// this is called.
    /// </summary>
    public void OnLevelWin()
    {
        if (_userModel != null)
        {
            if (_userModel.period == 0)
            {
                p1Progress.SetValueTween(_userModel.winCount, null);
            }
            else if (_userModel.period == 1)
            {
                p2Progress.SetValueTween(_userModel.winCount, null);
            }
            else if (_userModel.period == 2)
            {
                p3Progress.SetValueTween(_userModel.winCount, null);
            }
        }
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] effects = this.GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; ++i)
        {
            effects[i].ShowAnim();
        }
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        // The duration is the longest hide time among the effects, or 0 if there are none. For
        // example, effects taking 0.3 and 0.5 give 0.5, which is passed on to the base overload.
        float hideDuration = 0.0f;

        hideDuration = Mathf.Max(hideDuration, this.PlayHideAnimation());

        Hide(hideDuration, status, cutscene, type);
    }

    public float PlayHideAnimation()
    {
        float duration = 0.0f;
        UIElementEffect[] effects = this.GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; ++i)
        {
            // HideAnim starts the effect's hide animation and returns how long it takes.
            duration = Mathf.Max(effects[i].HideAnim(), duration);
        }

        return duration;
    }

    public bool IsHideAnimation()
    {
        UIElementEffect[] effects = this.GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; ++i)
        {
            if (effects[i].IsHideAction)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowAnimation()
    {
        UIElementEffect[] effects = this.GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; ++i)
        {
            if (effects[i].IsShowAction)
            {
                return true;
            }
        }
        return false;
    }

    public override void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        base.OnHopEnvStatusChanged(status);
    }

    protected override bool IsShownIn(HopEnvStatus status)
    {
        return status == HopEnvStatus.BeachPartyMap;
    }

    private bool _hasBox = false;
    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Acts only while the screen is active and box presence has flipped. A new box hides the
        // elements unless they are already hiding. A removed box calls Show, which replays the
        // show animation, unless it is already showing.
        if (IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
                if (IsHideAnimation() == false)
                {
                    PlayHideAnimation();
                }
            }
            else
            {
                if (IsShowAnimation() == false)
                {
                    Show();
                }
            }
        }
    }

    private void Update()
    {
        if (_userModel != null)
        {
            if (_lastTimeLeft != _userModel.timeLeft)
            {
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
                _lastTimeLeft = _userModel.timeLeft;
            }
        }
    }

    public void OnIntroBtnClicked()
    {
        PopupPanelManager.Current.ShowBeachActivityIntroUI();
    }

    public void OnSettingBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnHomeBtnClocked()
    {
        EventManager.ExecuteEvent("LeaveBeachActivityMap");
    }


    public void OnPlayBtnClicked()
    {
        ActivityStatus status = Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.Summer_Event_A);
        if (status == ActivityStatus.Started && _userModel != null)
        {
            // Only an energy count of exactly 0 sends the player to the buy-energy popup.
            if (_userModel.energyLeft == 0)
            {
                PopupPanelManager.Current.ShowBeachActivityBuyEnergyUI();
            }
            else
            {
                // The tutorial is marked done before the start box opens for the current beach
                // activity level.
                Singleton<TutorManager>.Instance.TutoDone();
                SoundManager.Instance.MapLevelButtonOn();
                PopupPanelManager.Current.ShowStartBox(Singleton<ActivityManager>.Instance.GetLevelId(LevelGroupType.BeachActivity), PopupPanelWayType.Normal, ShowStartBoxReason.fromBeachActivity, null);
            }
        }
    }

    public void OnProgressBarClicked()
    {
        if (_userModel != null)
        {
            PopupPanelManager.Current.ShowBeachActivityStatusUI();

            // Tracks the info view with the current period as a string and action "0".
            Tracker.Instance.TrackBeachPartyInfo(_userModel.period.ToString(), "0");
        }
    }

    public void OnEnterBeachActivity()
    {
    }

    public void OnExitBeachActivity()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unregisters the overlay event registered in Awake and clears the static instance so it
        // does not point at a destroyed object.
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);

        _instance = null;
    }
}
