/*
 * Shows the lucky streak's map entry button. It builds the icon from the activity bundle on first
 * use, switches between an empty state and a counting state, and animates an increase in the
 * streak. The controller drives it through the static Instance, calling UpdateView and then
 * ShowStreakCount after server data arrives or a cutscene finishes. When the button sits in a
 * collapsed group with other entries, the increase animation is postponed and replayed from
 * OnContentStateChanged once the group expands. Update keeps the countdown label current, and
 * OnDisable completes any pending label change.
 */
using UnityEngine;
using MTUnity;
using MTUnity.UI;
using UnityEngine.UI;
using Spine.Unity;

public class LuckyStreakActivityEntry : ActivityEntry
{
    /// <summary>
    /// Null in the empty state; taken from Status2 when the streak is positive.
    /// </summary>
    private Text _streakCountLabel;
    /// <summary>
    /// Points at the Time label of whichever status object is active; Update writes the countdown
    /// into it.
    /// </summary>
    private Text _timeLabel;
    private SkeletonGraphic _spine;
    private GameObject _status1;
    private GameObject _status2;
    /// <summary>
    /// The last value written, so the label is formatted only when the remaining time changes.
    /// </summary>
    private double _lastTimeLeft;
    private IActivityController _controller = null;
    private LuckyStreakActivityUserModel _userModel = null;
    /// <summary>
    /// Together with _streakCountAdd, records an increase animation postponed while the group is
    /// collapsed; _streakCountAdd accumulates by OR until the group expands.
    /// </summary>
    private bool _updateViewAfterShown = false;
    private bool _streakCountAdd = false;
    /// <summary>
    /// Created once by UpdateView, and only after the activity's resources are ready.
    /// </summary>
    public RectTransform icon = null;

    public static LuckyStreakActivityEntry Instance
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        // Lets the controller reach the current entry.
        Instance = this;
    }

    public void UpdateView(bool changeStatus)
    {
        // Reset on every refresh; ShowStreakCount sets it again if it starts an animation.
        isPlayingAnim = false;
        _controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_LuckyStreak, false);
        if (null != _controller)
        {
            _userModel = _controller.GetUserModel() as LuckyStreakActivityUserModel;
            // Built only once; a failed load is logged, and the next call tries again.
            if (null == icon && _controller.IsResReady)
            {
                GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(LuckyStreakActivityController.ICON_PREFAB, null);
                if (null != prefab)
                {
                    icon = GameObject.Instantiate(prefab).GetComponent<RectTransform>();
                    icon.SetParent(GetContent());
                    icon.anchoredPosition3D = Vector3.zero;
                    icon.localEulerAngles = Vector3.zero;
                    icon.localScale = Vector3.one;
                    var findTransform = icon.Find("spine");
                    if (findTransform == null)
                    {
                        MTDebug.LogError("Can not find spine in " + LuckyStreakActivityController.ICON_PREFAB);
                    }
                    else
                    {
                        _spine = findTransform.gameObject.GetComponent<SkeletonGraphic>();
                    }

                    findTransform = icon.Find("Status1");
                    if (findTransform == null)
                    {
                        MTDebug.LogError("Can not find Status1 in " + LuckyStreakActivityController.ICON_PREFAB);
                    }
                    else
                    {
                        _status1 = findTransform.gameObject;
                    }

                    findTransform = icon.Find("Status2");
                    if (findTransform == null)
                    {
                        MTDebug.LogError("Can not find Status2 in " + LuckyStreakActivityController.ICON_PREFAB);
                    }
                    else
                    {
                        _status2 = findTransform.gameObject;
                    }

                    GetContent().GetComponent<HighLightButton>().InitTargetSpine();
                }
                else
                {
                    MTDebug.LogError(LuckyStreakActivityController.ICON_PREFAB + " has downloaded but load failed!");
                }
            }
            // Hidden unless every part of the icon was found and the activity manager allows the
            // entry.
            if (null != icon && null != _spine && null != _status1 && null != _status2
                && MTUnity.Singleton<ActivityManager>.Instance.GetIsShowMapEntry(GetActivityType()))
            {
                if (_userModel.streakCount > 0)
                {
                    _status1.SetActive(false);
                    _status2.SetActive(true);
                    _streakCountLabel = _status2.transform.Find("Text").gameObject.GetComponent<Text>();
                    _timeLabel = _status2.transform.Find("Time").gameObject.GetComponent<Text>();
                    // For the first win from zero, changeStatus keeps the spine on still_1, and
                    // ShowStreakCount then plays in_1 from there; every other refresh uses
                    // still_2.
                    if (changeStatus)
                    {
                        _spine.AnimationState.SetAnimation(0, "still_1", false);
                    }
                    else
                    {
                        _spine.AnimationState.SetAnimation(0, "still_2", false);
                    }
                }
                else
                {
                    _status1.SetActive(true);
                    _status2.SetActive(false);
                    _streakCountLabel = null;
                    _timeLabel = _status1.transform.Find("Time").gameObject.GetComponent<Text>();
                    _spine.AnimationState.SetAnimation(0, "still_1", false);
                }

                Show();
            }
            else
            {
                Hide(false);
            }
        }
    }

    public void ShowStreakCount(bool streakCountAdd = false)
    {
        // Postpones when more than one entry is active and the group isn't expanded. The old count
        // is shown in the meantime, and the entry reports itself as animating until the replay.
        if (entryGroup.GetActiveEntriesCount() > 1 
            && entryGroup.contentState != MapButtonEntryGroupContent.State.Expanded
            && streakCountAdd)
        {
            isPlayingAnim = true;
            _updateViewAfterShown = true;
            _streakCountAdd = _streakCountAdd || streakCountAdd;
            if (null != _streakCountLabel)
            {
                _streakCountLabel.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + _userModel.lastStreakCount.ToString();
            }
            return;
        }
        
        if (streakCountAdd)
        {
            if (null != _streakCountLabel)
            {
                _streakCountLabel.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + _userModel.lastStreakCount.ToString();
                if (null != _spine)
                {
                    // A one-shot Complete handler settles the spine on a still pose afterwards; a
                    // DefaultMix of 0 switches animations without blending.
                    _spine.AnimationState.Complete += OnSpineComplete;
                    _spine.AnimationState.Data.DefaultMix = 0;
                }
                // A count above zero before the level plays strike with a breathe pulse and
                // updates the label after 0.5 s. A first win from zero plays in_1 and updates it
                // after 0.9 s.
                if (_userModel.lastStreakCount > 0)
                {
                    if (null != _spine)
                    {
                        _spine.AnimationState.SetAnimation(0, "strike", false);
                    }
                    CurveTemplate curve = AssetUtility.CreateCurveTemplate("button_Breathe");
                    curve.target = GetContent();
                    curve.info.distanceX = 0;
                    curve.info.distanceY = 0;
                    curve.info.duration = 0.7f;
                    curve.info.loop = false;
                    curve.info.delay = 0;
                    curve.isExecute = true;
                    Invoke("ShowLatestStreakCount", 0.5f);
                }
                else
                {
                    if (null != _spine)
                    {
                        _spine.AnimationState.SetAnimation(0, "in_1", false);
                    }
                    Invoke("ShowLatestStreakCount", 0.9f);
                }
                // Stays true until OnSpineComplete clears it.
                isPlayingAnim = true;
            }
            else
            {
                isPlayingAnim = false;
            }
        }
        else
        {
            // No increase, so the current count is shown at once.
            ShowLatestStreakCount();
            isPlayingAnim = false;
        }
    }

    private void ShowLatestStreakCount()
    {
        // After a first win from zero, UpdateView(false) refreshes the status objects and the
        // label reference before the count is written.
        if (_userModel.lastStreakCount == 0)
        {
            UpdateView(false);
        }
        if (null != _streakCountLabel)
        {
            _streakCountLabel.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + _userModel.streakCount.ToString();
        }
    }

    private void OnSpineComplete(Spine.TrackEntry trackEntry)
    {
        // Unsubscribes itself so that it runs for one animation only.
        _spine.AnimationState.Complete -= OnSpineComplete;
        if (_userModel.streakCount > 0)
        {
            _spine.AnimationState.SetAnimation(0, "still_2", false);
        }
        else
        {
            _spine.AnimationState.SetAnimation(0, "still_1", false);
        }
        isPlayingAnim = false;
    }

    protected override void Update()
    {
        base.Update();

        if (null != _timeLabel)
        {
            ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.DailyEvent_LuckyStreak);
            if (ActivityStatus.Started == status)
            {
                IActivityController ctrl = ActivityManager.Instance.GetController(ActivityType.DailyEvent_LuckyStreak, false);
                ActivityUserModel userModel = ctrl.GetUserModel();
                // Formats only when timeLeft has changed; any fraction of a second is dropped by
                // the int cast.
                if (null != userModel && _lastTimeLeft != userModel.timeLeft)
                {
                    _timeLabel.text = UserInfo.FormatUnlimitedTime((int)userModel.timeLeft);
                    _lastTimeLeft = userModel.timeLeft;
                }
            }
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        if (null != LuckyStreakCarriage.instance)
        {
            // Drops any callback left by a carriage click before the panel is opened from here.
            // _controller was set by UpdateView.
            LuckyStreakCarriage.instance.onClickAnimComplete = null;
        }
        PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("1");
        Tracker.Instance.TrackLSPanel("0", "1", _controller.GetConfig().Id.ToString());
    }

    void OnDisable()
    {
        // A pending delayed label update is run immediately, so disabling the entry mid-animation
        // doesn't leave the old count on screen.
        if (IsInvoking("ShowLatestStreakCount"))
        {
            CancelInvoke("ShowLatestStreakCount");
            ShowLatestStreakCount();
        }
        // Stops the breathe curve and restores the scale it may have left changed.
        CurveTemplate curveTemplate = GetContent().GetComponent<CurveTemplate>();
        if (null != curveTemplate)
        {
            curveTemplate.isExecute = false;
            GetContent().localScale = Vector3.one;
        }
        if(_spine != null)
        {
            // Clears the spine's tracks so no increase animation resumes when the entry is shown
            // again.
            _spine.AnimationState.ClearTracks();
            _spine.AnimationState.ResetComplete();
        }
    }

    public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
    {
        base.OnContentStateChanged(fromState, toState);
        // Replays the postponed increase. Because the group is now expanded, ShowStreakCount won't
        // postpone it again, and the flags are cleared afterwards.
        if (toState == MapButtonEntryGroupContent.State.Expanded && _updateViewAfterShown)
        {
            ShowStreakCount(_streakCountAdd);
            _updateViewAfterShown = false;
            _streakCountAdd = false;
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_LuckyStreak;
    }
}
