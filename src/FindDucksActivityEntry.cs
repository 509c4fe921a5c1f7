/*
 * Drives the duck event's map entry button: once the controller's bundle is ready it builds the
 * icon from the prefab and shows progress toward the next reward as ducksCount minus the ducks
 * already rewarded. AddOneDuck animates a +1, wraps the bar at REWARD_DUCK_COUNT and plays a heart
 * animation when the bar fills. It then restores the real count through SetDisplayCount.
 * isPlayingAnim stays true from AddOneDuck until SetDisplayCount or destruction, and the
 * controller waits on it before showing the energy popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using MTUnity.UI;

public class FindDucksActivityEntry : ActivityEntry
{
    public static FindDucksActivityEntry Instance { get; private set; }

    private GameObject _icon;
    private MaskedProgressBar _progressBar;
    private Text _countLabel;
    private Text _timeLabel;
    private SkeletonGraphic _plusSkeleton;
    private SkeletonGraphic _heartSkeleton;

    private int _curDisplayCount = 0;
    private bool _addOneDuckAfterShown = false;
    private bool _heartStrike = false;
    private double _lastTimeLeft;

    private FindDucksActivityUserModel _userModel;

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    protected override void Awake()
    {
        base.Awake();
        // The controller reaches this object through the static Instance.
        Instance = this;
        UpdateView();
    }

    public void UpdateView()
    {
        IActivityController controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Ducks, false);
        if (controller != null)
        {
            _userModel = controller.GetUserModel() as FindDucksActivityUserModel;
            // The icon is built only once, and not before the asset bundle is ready.
            if (_icon == null && controller.IsResReady)
            {
                _icon = GameObject.Instantiate(MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(FindDucksActivityController.MAP_ENTRY_PREFAB));
                _icon.transform.SetParent(GetContent());
                _icon.transform.localPosition = Vector3.zero;
                _icon.transform.localScale = Vector3.one;
                _icon.transform.localEulerAngles = Vector3.zero;

                _progressBar = _icon.GetComponent<MaskedProgressBar>();
                _progressBar.MaxValue = FindDucksActivityController.REWARD_DUCK_COUNT;
                _countLabel = _icon.transform.Find("ProgressText").GetComponent<Text>();
                _timeLabel = _icon.transform.Find("timeText").GetComponent<Text>();
                _plusSkeleton = _icon.transform.Find("+1").GetComponent<SkeletonGraphic>();
                _heartSkeleton = _icon.transform.Find("heart").GetComponent<SkeletonGraphic>();
            }
        }

        if (MTUnity.Singleton<ActivityManager>.Instance.GetIsShowMapEntry(GetActivityType()))
        {
            Show();
            // Only the ducks toward the next reward are shown: with ducksCount 12 and
            // awardReceivedCount 2, the entry shows 2/5.
            Instance.SetDisplayCount(_userModel.ducksCount - _userModel.awardReceivedCount * FindDucksActivityController.REWARD_DUCK_COUNT);
        }
        else
        {
            Hide(false);
        }
    }

    public void SetDisplayCount(int count)
    {
        // Ends any running add animation and snaps the label and bar to the given count.
        isPlayingAnim = false;
        if (_plusSkeleton.gameObject.activeSelf)
        {
            _plusSkeleton.gameObject.SetActive(false);
        }

        _countLabel.text = count + "/" + _progressBar.MaxValue;
        _progressBar.SetValueImmedia(count);
        _curDisplayCount = count;
    }

    public void AddOneDuck(bool addAfterShown)
    {
        isPlayingAnim = true;
        // In a collapsed group with other entries, the animation waits until OnContentStateChanged
        // reports Expanded.
        if (addAfterShown && entryGroup.GetActiveEntriesCount() > 1 && entryGroup.contentState != MapButtonEntryGroupContent.State.Expanded)
        {
            _addOneDuckAfterShown = true;
            return;
        }

        _plusSkeleton.gameObject.SetActive(true);
        _plusSkeleton.AnimationState.SetAnimation(0, "strike", false);
        FindDucksActivityUserModel userModel = MTUnity.Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks, false).GetUserModel() as FindDucksActivityUserModel;
        _curDisplayCount++;
        // Reaching exactly REWARD_DUCK_COUNT arms the heart animation; one more duck wraps the
        // count, so 5 stays 5 and then 6 becomes 1.
        _heartStrike = _heartStrike || _curDisplayCount == FindDucksActivityController.REWARD_DUCK_COUNT;
        if (_curDisplayCount > FindDucksActivityController.REWARD_DUCK_COUNT) _curDisplayCount -= FindDucksActivityController.REWARD_DUCK_COUNT;

        if (_progressBar.CurrValue > _curDisplayCount)
        {
            // When the count has wrapped below the bar's value, the bar restarts from zero so the
            // tween moves forward.
            _progressBar.SetValueImmedia(0);
        }
        _progressBar.SetValueTween(_curDisplayCount, OnProgressBarAnimComplete);

        _countLabel.text = string.Format("<color=#009933>{0}</color>/{1}", _curDisplayCount, _progressBar.MaxValue);
    }

    private void OnProgressBarAnimComplete()
    {
        // Finishes only after the last flying duck is gone, so overlapping additions produce a
        // single final update.
        if (FindDucksActivityMapDuckFly.instanceCount == 0)
        {
            if (_curDisplayCount >= FindDucksActivityController.REWARD_DUCK_COUNT)
            {
                // A full bar becomes zero, for example 5 becomes 0, before the real count is
                // restored.
                _curDisplayCount -= FindDucksActivityController.REWARD_DUCK_COUNT;
            }

            if (_heartStrike)
            {
                _heartStrike = false;
                _heartSkeleton.AnimationState.SetAnimation(0, "strike", false);
                // The handler removes itself when the heart animation completes, so it runs once
                // per strike.
                _heartSkeleton.AnimationState.Complete += OnHeartAnimComplete;
            }
            else
            {
                Invoke("OnAnimComplete", 0.5f);
            }
        }
    }

    private void OnHeartAnimComplete(TrackEntry trackEntry)
    {
        _heartSkeleton.AnimationState.Complete -= OnHeartAnimComplete;
        _heartSkeleton.AnimationState.SetAnimation(0, "still", false);
        OnAnimComplete();
    }

    private void OnAnimComplete()
    {
        SetDisplayCount(_curDisplayCount);
    }

    public override void OnClick()
    {
        base.OnClick();
        PopupPanelManager.Current.ShowFindDucksActivityMainUI(false);
    }

    public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
    {
        base.OnContentStateChanged(fromState, toState);
        if (toState == MapButtonEntryGroupContent.State.Expanded && _addOneDuckAfterShown)
        {
            AddOneDuck(false);
            _addOneDuckAfterShown = false;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (_timeLabel != null && _userModel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            // The label is reformatted only when timeLeft changes.
            _timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    void OnDestroy()
    {
        // Cancels a pending delayed completion so it cannot run on a destroyed entry.
        CancelInvoke("OnAnimComplete");
        isPlayingAnim = false;
    }
}
