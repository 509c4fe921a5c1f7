/*
 * Shows the lucky-streak activity popup: a countdown, a row of streak gift slots with a highlight
 * on the reached one, and a chat bubble whose text depends on the current streak. Awake looks up
 * the activity controller and its user model once. Each show then rebuilds the bubble text and the
 * highlight from that model. Update keeps the timer label in step and closes the panel if there is
 * no model. An activity-close event is registered between show start and hide start, so the panel
 * can close itself when the activity ends while it is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckyStreakActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public UITextLanguage chatBubbleLabel;
    public GameObject chatBubble;
    public Text[] streakLabels;
    public RectTransform[] streakGifts;
    public RectTransform highlight;

    private double _lastTimeLeft;
    private IActivityController _controller;
    private LuckyStreakActivityUserModel _userModel;

    protected override void Awake()
    {
        base.Awake();

        // The controller can be null when the activity is not running; _userModel then stays null,
        // and later callbacks close the panel.
        _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_LuckyStreak, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<LuckyStreakActivityUserModel>();
        }

        // Labels are filled from last to first, and label i-1 gets the shared prefix plus i. With
        // three labels the numbers are 1, 2 and 3, and the next step adds "+" to the last one.
        for (int i = streakLabels.Length; i >= 1; --i)
        {
            streakLabels[i - 1].text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + i;
        }
        streakLabels[streakLabels.Length - 1].text += "+";
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        if (_userModel == null)
        {
            ClosePanel();
            return;
        }

        MTUnity.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

        // Zero streak uses the "A" text with no argument. One uses "B" and higher counts use
        // "B_Plural", both with the count passed as the argument.
        if (_userModel.streakCount > 0)
        {
            if (_userModel.streakCount > 1)
            {
                chatBubbleLabel._arg = _userModel.streakCount.ToString();
                chatBubbleLabel.langKeyTail = "B_Plural";
            }
            else
            {
                chatBubbleLabel._arg = _userModel.streakCount.ToString();
                chatBubbleLabel.langKeyTail = "B";
            }
        }
        else
        {
            chatBubbleLabel.langKeyTail = "A";
        }

        // The bubble starts hidden at zero scale so that OnShowEffectDone can scale it in after
        // the panel's own show effect.
        chatBubble.transform.localScale = Vector3.zero;
        chatBubble.SetActive(false);

        if (highlight != null)
        {
            highlight.gameObject.SetActive(_userModel.streakCount > 0);
            if (_userModel.streakCount > 0)
            {
                // The slot index is capped at MAX_STREAK_COUNT, so a streak above the cap keeps
                // the highlight on the last capped slot. Streak 1 maps to slot 0.
                highlight.SetParent(streakGifts[Mathf.Min(_userModel.streakCount, LuckyStreakActivityController.MAX_STREAK_COUNT) - 1]);
                highlight.anchoredPosition = new Vector2(14f, 0f);
            }
        }
    }
    
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        chatBubble.SetActive(true);
        CurveTemplate template = AssetUtility.CreateCurveTemplate("ChatBubble_Scale");
        template.target = chatBubble.transform;
        template.info.duration = 0.3f;
        template.isExecute = true;
    }

    void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }

        // _lastTimeLeft starts at 0, so the first frame with a non-zero timeLeft writes the label.
        // After that the text is only rebuilt when the value changes.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        MTUnity.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    private void OnActivityClosed(ActivityType type)
    {
        // The active and hiding checks stop a panel that is already closing, or not in the scene,
        // from being hidden a second time.
        if (type == ActivityType.DailyEvent_LuckyStreak && this.gameObject.activeInHierarchy && !IsHiding())
        {
            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        if (_controller != null)
        {
            // This cast requires the panel to have been opened with string data in its anim info.
            Tracker.Instance.TrackLSPanel("1", (string)_popupPanelAnimInfo.data, _controller.GetConfig().Id.ToString());
        }
        PopupPanelManager.Current.HideLuckyStreakActivityMainUI(this);
    }

    /// <summary>
    /// Escape is handled by closing through ClosePanel, so it is tracked the same way as a normal
    /// close, and true is returned to report that it was consumed.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
