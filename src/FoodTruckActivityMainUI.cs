/*
 * Shows the food truck activity popup. When the popup starts showing, it looks up the activity's
 * controller and user model and uses the food count to place the progress bar, choose the gift box
 * icons and pick the ice cream animation. It subscribes to the activity-close event while shown
 * and unsubscribes when hiding. If that activity closes while the panel is visible, the panel
 * hides itself. Update redraws the time label only when the remaining time changes. Close, play
 * and escape each log a tracking event tagged as an auto or manual open, then hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class FoodTruckActivityMainUI : PopupPanel
{
    public RectTransform progressBar;
    public Text timeLabel;
    public GameObject[] giftBoxIcons;
    public SkeletonGraphic characterSpine;
    public SkeletonGraphic icecreamSpine;

    /// <summary>
    /// Holds the last remaining time written to the label, so Update rewrites the text only when
    /// timeLeft differs from it.
    /// </summary>
    private double _lastTimeLeft = 0;

    private FoodTruckActivityController _controller;
    private FoodTruckActivityUserModel _userModel;

    private bool _isAutoShow;

    /// <summary>
    /// Indexed directly by foodCount, so it gives one Y offset for each count from 0 to 15; for
    /// example, a count of 5 gives -234.
    /// </summary>
    private int[] progressBarPosesY = new int[]{-390, -328, -310, -288, -270, -234, -216, -198, -181, -147, -124, -100, -81, -59, -41, 0};

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // When the activity can't be found, the user model is cleared below, so Update skips the
        // label and tracking reports id 0.
        _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_A, false);
        if(_controller != null)
        {
            _userModel = (FoodTruckActivityUserModel)_controller.GetUserModel();
            // Registered only when a controller exists, but OnHideEffectStart unregisters in every
            // case.
            MTUnity.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
            int currentCount = _userModel.foodCount;
            progressBar.anchoredPosition = new Vector2(0, progressBarPosesY[currentCount]);
            // Each icon pair (0/1, 2/3, 4/5, 6/7) gets exactly one member activated: the odd one
            // once its threshold (2, 5, 9, MAX_FOOD_COUNT) is reached, otherwise the even one. For
            // example, a count of 6 activates icons 1, 3, 4 and 6.
            if(currentCount >= FoodTruckActivityController.MAX_FOOD_COUNT)
            {
                giftBoxIcons[1].SetActive(true);
                giftBoxIcons[3].SetActive(true);
                giftBoxIcons[5].SetActive(true);
                giftBoxIcons[7].SetActive(true);
            }
            else if(currentCount >= 9)
            {
                giftBoxIcons[1].SetActive(true);
                giftBoxIcons[3].SetActive(true);
                giftBoxIcons[5].SetActive(true);
                giftBoxIcons[6].SetActive(true);
            }
            else if(currentCount >= 5)
            {
                giftBoxIcons[1].SetActive(true);
                giftBoxIcons[3].SetActive(true);
                giftBoxIcons[4].SetActive(true);
                giftBoxIcons[6].SetActive(true);
            }
            else if(currentCount >= 2)
            {
                giftBoxIcons[1].SetActive(true);
                giftBoxIcons[2].SetActive(true);
                giftBoxIcons[4].SetActive(true);
                giftBoxIcons[6].SetActive(true);
            }
            else
            {
                giftBoxIcons[0].SetActive(true);
                giftBoxIcons[2].SetActive(true);
                giftBoxIcons[4].SetActive(true);
                giftBoxIcons[6].SetActive(true);
            }
            // The clip name is built from the count, so a count of 6 plays "still_6" once.
            icecreamSpine.AnimationState.SetAnimation(0, "still_" + currentCount, false);
            // Plays "moren_2" once, then queues "moren_1" on the same track to loop after it.
            characterSpine.AnimationState.SetAnimation(0, "moren_2", false);
            characterSpine.AnimationState.AddAnimation(0, "moren_1", true, 0f);
        }
        else
        {
            _userModel = null;
        }
        // The show data counts as an auto open only when it is the bool true; missing or non-bool
        // data counts as a manual open.
        if (_popupPanelAnimInfo != null
            && _popupPanelAnimInfo.data != null
            && _popupPanelAnimInfo.data is bool)
        {
            _isAutoShow = (bool)_popupPanelAnimInfo.data;
        }
        else
        {
            _isAutoShow = false;
        }
        Tracker.Instance.TrackIceTruckPanel(_controller != null ? _controller.GetConfig().Id : 0, TrackFoodTruckPanelActionType.Show, _isAutoShow ? TrackFoodTruckPanelOpenType.Auto : TrackFoodTruckPanelOpenType.Manual);
    }

    private void Update()
    {
        // Both checks are needed: the null check covers a missing activity, and the comparison
        // limits text formatting to changes.
        if(_userModel != null && _lastTimeLeft != _userModel.timeLeft)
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

    /// <summary>
    /// Ignores close events for other activity types.
    /// </summary>
    private void OnActivityClosed(ActivityType type)
    {
        if(type != ActivityType.DailyEvent_FoodTruck_A)
        {
            return;
        }
        // Skips the hide when the panel is already inactive or in the middle of hiding, so the
        // hide request is not issued twice.
        if(gameObject.activeInHierarchy && !IsHiding())
        {
            PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
        }
    }

    public void ClosePanel()
    {
        Tracker.Instance.TrackIceTruckPanel(_controller != null ? _controller.GetConfig().Id : 0, TrackFoodTruckPanelActionType.Hide, _isAutoShow ? TrackFoodTruckPanelOpenType.Auto : TrackFoodTruckPanelOpenType.Manual);
        PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
    }

    /// <summary>
    /// Hides this panel, marks the tutorial done and plays the level button sound, then opens the
    /// start box for the map's current play level, tagged as coming from this activity.
    /// </summary>
    public void PlayLevel()
    {
        Tracker.Instance.TrackIceTruckPanel(_controller != null ? _controller.GetConfig().Id : 0, TrackFoodTruckPanelActionType.Play, _isAutoShow ? TrackFoodTruckPanelOpenType.Auto : TrackFoodTruckPanelOpenType.Manual);
        PopupPanelManager.Current.HideFoodTruckActivityMainUI(this);
        MTUnity.Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();

        int levelId = MapUINormal.GetPlayLevelID();
        PopupPanelManager.Current.ShowStartBox(levelId, PopupPanelWayType.Normal, ShowStartBoxReason.fromFoodTruckActivity, null);
    }
    /// <summary>
    /// When the base allows escape, closes through ClosePanel so the hide event is tracked, then
    /// reports that the escape was handled.
    /// </summary>
    public override bool CanEscape()
    {
        if(!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
