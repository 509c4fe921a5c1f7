/*
 * Drives the map entry button for the toy car event. UpdateView picks an icon prefab from the user
 * model's period and carId, instantiates it, and then shows or hides the entry; Update refreshes
 * the countdown label. FlyPillow runs a reward sequence in three stages: a per-car Spine "strike"
 * animation, a breathe shake of the content, then the caller's callback. It can hold the first
 * stage back until the entry group is expanded. _pillowFlyCount and _onFlyPillowComplete carry the
 * request across those stages, and isPlayingAnim marks a sequence in flight so OnDisable and
 * OnDestroy can finish it early and still fire the callback.
 */
using MTUnity.Actions;
using MTUnity.Utils;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
using MTUnity.UI;

public class ToyCarRacingActivityEntry : ActivityEntry
{
    /// <summary>
    /// Set in Awake; ToyCarRacingActivityMapController forwards map clicks through it.
    /// </summary>
    public static ToyCarRacingActivityEntry Instance { get; private set; }

    private GameObject _icon = null;
    private Text _timeLabel = null;
    /// <summary>
    /// Spine of the chosen car inside the Join prefab. It stays null with the NoJoin prefab, so
    /// FlyPillow goes straight to the shake stage.
    /// </summary>
    private SkeletonGraphic _spine = null;
    private Text _spineLabel = null;

    private ToyCarRacingActivityUserModel _userModel = null;

    /// <summary>
    /// Set when FlyPillow has to wait for the group to expand; OnContentStateChanged consumes it.
    /// </summary>
    private bool _playCollectAnimAfterShown = false;
    private int _collectCountAfterShown = 0;

    /// <summary>
    /// The caller's callback, held until OnFlyPillowComplete runs it.
    /// </summary>
    private Action _onFlyPillowComplete = null;
    private int _pillowFlyCount = 0;

    public override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    protected override void Awake()
    {
        base.Awake();

        ToyCarRacingActivityEntry.Instance = this;

        this.UpdateView();
    }

    public void UpdateView()
    {
        var controller = MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent);
        if (controller != null)
        {
            _userModel = controller.GetUserModel() as ToyCarRacingActivityUserModel;
            // The icon's name records which prefab it came from: "1" for Join, "0" for NoJoin. A
            // period change destroys the icon and the next block rebuilds it. Example: an icon
            // built in period 0 is named "0"; once period becomes 1, "0" != "1" and the icon is
            // destroyed.
            if (_icon != null && _icon.name != _userModel.period.ToString())
            {
                UnityEngine.Object.DestroyImmediate(_icon, true);
            }
            // The icon is rebuilt only after the controller reports its resources ready; until
            // then the entry has no icon.
            if (_icon == null && controller.IsResReady)
            {
                // The Join prefab is used only in period 1 with a car chosen.
                if (_userModel.period == 1 && _userModel.carId > 0)
                {
                    _icon = UnityEngine.Object.Instantiate(MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_Join.prefab"));
                    _icon.name = "1";
                    // Children spine1..spine5 and Text1..Text5 all start hidden. Only the pair
                    // whose index equals carId is kept, for PlaySpine to show; for example, carId
                    // 3 keeps spine3 and Text3.
                    for (int i = 1; i <= 5; i++)
                    {
                        var spine = _icon.transform.Find("Icon/spine" + i);
                        var text = _icon.transform.Find("Icon/Text" + i);
                        if (null != spine)
                        {
                            spine.gameObject.SetActive(false);
                            if (i == _userModel.carId)
                            {
                                _spine = spine.GetComponent<SkeletonGraphic>();
                            }
                        }
                        if (null != text)
                        {
                            text.gameObject.SetActive(false);
                            if (i == _userModel.carId)
                            {
                                _spineLabel = text.GetComponent<Text>();
                            }
                        }
                    }
                }
                else
                {
                    _icon = UnityEngine.Object.Instantiate(MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_NoJoin.prefab"));
                    _icon.name = "0";
                }
                _icon.transform.SetParent(this.GetContent());
                _icon.transform.localPosition = Vector3.zero;
                _icon.transform.localScale = Vector3.one;
                _icon.transform.localEulerAngles = Vector3.zero;

                // When either prefab has Icon/Text, it becomes the countdown label that Update
                // refreshes.
                var label = _icon.transform.Find("Icon/Text");
                if (label != null)
                {
                    _timeLabel = label.GetComponent<Text>();
                }
            }
        }

        // Each refresh clears isPlayingAnim, so OnDisable and OnDestroy no longer treat a sequence
        // started earlier as running.
        isPlayingAnim = false;

        if (MTUnity.Singleton<ActivityManager>.Instance.GetIsShowMapEntry(GetActivityType()))
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        OnClicked();
    }

    public void OnClicked()
    {
        // Clicks do nothing until the model exists, the opening cutscene has finished and the
        // activity status is Started. Period 0 then opens the intro; any other period opens the
        // main panel.
        if (_userModel != null && _userModel.isOpenCutsceneFinished &&
            MTUnity.Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.ToyCarEvent) == ActivityStatus.Started)
        {
            if (_userModel.period == 0)
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI();
                Tracker.Instance.TrackToyCarPanel("1", "0", MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());

            }
            else
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityMainUI();
                Tracker.Instance.TrackToyCarMainPanel("1", MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString(), _userModel.timeLeft.ToString(), _userModel.score.ToString());
            }
        }
    }

    public override void OnContentStateChanged(MTUnity.UI.MapButtonEntryGroupContent.State fromState, MTUnity.UI.MapButtonEntryGroupContent.State toState)
    {
        base.OnContentStateChanged(fromState, toState);

        // Plays a FlyPillow request that was held back while the group was collapsed, using the
        // count and callback saved at request time.
        if(toState == MTUnity.UI.MapButtonEntryGroupContent.State.Expanded && _playCollectAnimAfterShown)
        {
            this.FlyPillow(_pillowFlyCount, _onFlyPillowComplete);

            _playCollectAnimAfterShown = false;
        }
    }

    /// <summary>
    /// Starts at -1, so the first Update writes the label unless timeLeft is exactly -1. After that
    /// the label is rewritten only when timeLeft changes.
    /// </summary>
    private double _lastTimeLeft = -1;
    protected override void Update()
    {
        base.Update();
        
        if (_timeLabel != null && _userModel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            _timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    /// <summary>
    /// Runs the completion path so the caller's callback still fires, and drops a held-back
    /// animation. Shake sees the object inactive and calls OnFlyPillowComplete directly.
    /// </summary>
    private void OnDisable()
    {
        if (isPlayingAnim)
        {
            _playCollectAnimAfterShown = false;
            OnSpineComplete(null);
        }
    }

    private void OnDestroy()
    {
        // Destruction skips the spine and shake stages and fires the pending callback directly.
        if (isPlayingAnim)
        {
            OnFlyPillowComplete();
        }
    }

    public void FlyPillow(int pillowCount, Action onComplete = null)
    {
        _pillowFlyCount = pillowCount;
        _onFlyPillowComplete = onComplete;

        // With the object inactive or no car spine, the spine stage is skipped. OnSpineComplete
        // hides what exists, and Shake then either completes at once or, if the object is active,
        // still runs the shake.
        if (gameObject.activeInHierarchy && _spine != null)
        {
            isPlayingAnim = true;
            // With more than one active entry and the group not Expanded, the animation waits for
            // OnContentStateChanged. isPlayingAnim is still set, so a disable in the meantime
            // completes the request.
            if (this.entryGroup.GetActiveEntriesCount() > 1 && this.entryGroup.contentState != MapButtonEntryGroupContent.State.Expanded)
            {
                _playCollectAnimAfterShown = true;
            }
            else
            {
                this.PlaySpine();
            }
        }
        else
        {
            OnSpineComplete(null);
        }
    }

    private void PlaySpine()
    {
        if (_spineLabel != null)
        {
            _spineLabel.gameObject.SetActive(true);
            // The label shows the count with a plus sign; for example, 3 gives "+3".
            _spineLabel.text = "+" + _pillowFlyCount;
        }

        if (_spine != null)
        {
            _spine.gameObject.SetActive(true);
            _spine.AnimationState.ResetComplete();
            _spine.AnimationState.ClearTracks();
            // OnSpineComplete is subscribed for each play. The non-looping "strike" on track 0
            // ends once and triggers it.
            _spine.AnimationState.Complete += OnSpineComplete;
            _spine.AnimationState.SetAnimation(0, "strike", false);
        }
    }

    private void OnSpineComplete(TrackEntry trackEntry)
    {
        if (_spine != null)
        {
            _spine.AnimationState.ResetComplete();
            _spine.gameObject.SetActive(false);
        }
        if (_spineLabel != null)
        {
            _spineLabel.gameObject.SetActive(false);
        }
        this.Shake();
    }

    private void Shake()
    {
        if (gameObject != null && gameObject.activeInHierarchy)
        {
            var curve = AssetUtility.CreateCurveTemplate("button_Breathe");
            curve.target = this.GetContent();
            curve.info.distanceX = 0;
            curve.info.distanceY = 0;
            curve.info.duration = 0.4f;
            curve.info.loop = false;
            curve.info.delay = 0;
            curve.isExecute = true;
            // Completion is scheduled 0.5 s later, after the 0.4 s breathe curve. Invoke looks the
            // method up by name, so renaming OnFlyPillowComplete breaks this call.
            this.Invoke("OnFlyPillowComplete", 0.5f);
        }
        else
        {
            this.OnFlyPillowComplete();
        }
    }

    private void OnFlyPillowComplete()
    {
        // Cancels a pending Invoke, so a direct call from OnDisable, OnDestroy or an inactive
        // Shake does not run completion again 0.5 s later.
        this.CancelInvoke("OnFlyPillowComplete");

        isPlayingAnim = false;

        if (_onFlyPillowComplete != null)
        {
            Action onComplete = _onFlyPillowComplete;
            // Cleared before running, so each FlyPillow callback fires at most once and one that
            // the callback stores is kept.
            _onFlyPillowComplete = null;
            onComplete();
        }
    }
}
