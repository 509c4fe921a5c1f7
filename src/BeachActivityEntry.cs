/*
 * Map entry button for the Summer_Event_A activity. UpdateView creates the icon prefab once the
 * controller reports its resources are ready, caches the user model, and shows or hides the entry
 * as the activity manager decides. Update rewrites the countdown label only when the remaining
 * time has changed, and only while the activity is Started or Completed. Clicking fires the event
 * that enters the activity map. The static Instance points at the most recently awakened entry.
 */
using UnityEngine;
using UnityEngine.UI;

using MTUnity;
using Spine.Unity;

public class BeachActivityEntry : ActivityEntry
{
    private Text timeLabel = null;
    /// <summary>
    /// Starts at -1 so the first eligible Update always writes the label.
    /// </summary>
    private double _lastTimeLeft = -1;
    private BeachActivityUserModel _userModel = null;
    public static BeachActivityEntry Instance { get; private set; }

    private GameObject _icon = null;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public void UpdateView()
    {
        // If the manager has no controller for this activity, nothing here changes, including
        // visibility.
        IActivityController controller = Singleton<ActivityManager>.Instance.GetController(ActivityType.Summer_Event_A, false);
        if (controller != null)
        {
            // The icon is instantiated at most once, and only after resources are ready. Until
            // then timeLabel stays null and Update does nothing.
            if (_icon == null && controller.IsResReady)
            {
                GameObject iconPrefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/BeachPartyEvent/BeachPartyEntryIcon.prefab", null);
                _icon = GameObject.Instantiate(iconPrefab);
                _icon.transform.SetParent(GetContent());
                _icon.transform.localPosition = Vector3.zero;
                _icon.transform.localScale = Vector3.one;
                _icon.transform.localEulerAngles = Vector3.zero;
                // The countdown text is the first Text component found under the icon prefab.
                timeLabel = _icon.transform.GetComponentInChildren<Text>();
            }
            _userModel = controller.GetUserModel() as BeachActivityUserModel;

            if (Singleton<ActivityManager>.Instance.GetIsShowMapEntry(GetActivityType()))
            {
                Show();
            }
            else
            {
                Hide(false);
            }
        }
    }


    protected override void Update()
    {
        base.Update();

        if (timeLabel != null && _userModel != null)
        {
            ActivityStatus status = Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.Summer_Event_A);
            if (status == ActivityStatus.Started || status == ActivityStatus.Completed)
            {
                // Comparing with the cached value avoids rebuilding the string every frame.
                if (_lastTimeLeft != _userModel.timeLeft)
                {
                    // The cast to int truncates fractions, so 59.8 seconds is shown as 59.
                    timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
                    _lastTimeLeft = _userModel.timeLeft;
                }
            }
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        EventManager.ExecuteEvent("EnteryBeachActivityMap");
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Summer_Event_A;
    }
}
