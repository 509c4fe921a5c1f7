/*
 * Drives the activity description panel. It picks rule or rank content from the user model's
 * period and plays one-shot "strike" Spine animations on the ribbon, bomb and character skeletons.
 * When each strike completes, that skeleton switches to a looping "still". It also keeps a
 * countdown label up to date. Show runs before the panel slides in and OnShown after, so the
 * character animation starts only once the panel has arrived.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class BalloonActivityDescUI : MonoBehaviour {

    public Text timeLabel;
    public SkeletonGraphic caidaiSkeleton;

    public GameObject ruleDescContent;
    public GameObject rankDescContent;
    public SkeletonGraphic ruleDescCharacterSkeleton;
    public SkeletonGraphic ruleDescBubbleSkeleton;
    public SkeletonGraphic ruleDescBombsSkeleton;

    BalloonActivityUserModel _userModel;
    /// <summary>
    /// Starting at double.MinValue makes the first Update after Awake differ from any real
    /// timeLeft, so the label is always written once.
    /// </summary>
    double _lastTimeLeft = double.MinValue;


    public void Show(bool isFirstShow) {
        // Period 0 shows the rules with the bomb animation; any other period value shows the rank
        // content instead.
        if (this._userModel.period == 0) {
            this.ruleDescContent.SetActive(true);
            this.rankDescContent.SetActive(false);

            // The handler removes itself on its first completion, so the switch to "still" happens
            // once per strike.
            this.ruleDescBombsSkeleton.AnimationState.Complete += OnRuleDescBombComplete;
            // A zero default mix plus a zero strike-to-still mix makes the change to the looping
            // animation an instant cut instead of a blend.
            this.ruleDescBombsSkeleton.AnimationState.Data.DefaultMix = 0;
            this.ruleDescBombsSkeleton.AnimationState.Data.SetMix("strike", "still", 0);
            this.ruleDescBombsSkeleton.AnimationState.SetAnimation(0, "strike", false);
        }
        else {
            this.ruleDescContent.SetActive(false);
            this.rankDescContent.SetActive(true);
        }

        // The ribbon strike only plays when the main panel passes true, which it does for the
        // first child shown after the popup opens.
        if (isFirstShow) {
            this.caidaiSkeleton.AnimationState.Complete += OnCaidaiStrikeComplete;
            this.caidaiSkeleton.AnimationState.Data.DefaultMix = 0;
            this.caidaiSkeleton.AnimationState.Data.SetMix("strike", "still", 0);
            this.caidaiSkeleton.AnimationState.SetAnimation(0, "strike", false);
        }
    }

    public void OnShown() {
        if (this._userModel.period == 0) {
            // Runs from the main panel's slide-in end callback, so the character strikes only
            // after the panel has stopped moving.
            this.ruleDescCharacterSkeleton.AnimationState.Complete += OnRuleDescCharacterStrikeComplete;
            this.ruleDescCharacterSkeleton.AnimationState.Data.DefaultMix = 0;
            this.ruleDescCharacterSkeleton.AnimationState.Data.SetMix("strike", "still", 0);
            this.ruleDescCharacterSkeleton.AnimationState.SetAnimation(0, "strike", false);
        }
    }

    void OnRuleDescBombComplete(Spine.TrackEntry trackEntry) {
        this.ruleDescBombsSkeleton.AnimationState.Complete -= OnRuleDescBombComplete;
        this.ruleDescBombsSkeleton.AnimationState.SetAnimation(0, "still", true);
    }

    void OnCaidaiStrikeComplete(Spine.TrackEntry trackEntry) {
        this.caidaiSkeleton.AnimationState.Complete -= OnCaidaiStrikeComplete;
        this.caidaiSkeleton.AnimationState.SetAnimation(0, "still", true);
    }

    void OnRuleDescCharacterStrikeComplete(Spine.TrackEntry trackEntry) {
        this.ruleDescCharacterSkeleton.AnimationState.Complete -= OnRuleDescCharacterStrikeComplete;
        this.ruleDescCharacterSkeleton.AnimationState.SetAnimation(0, "still", true);
    }


    void Awake() {
        this._userModel = MTUnity.Singleton<ActivityManager>.Instance.GetUserModel<BalloonActivityUserModel>(ActivityType.DailyEvent_Balloon_A);
    }


    /// <summary>
    /// A missing model shows "0". Otherwise the label is reformatted only when timeLeft changes,
    /// and the int cast truncates: 12.9 seconds is formatted as 12.
    /// </summary>
    void Update() {
        if (this._userModel == null) {
            this.timeLabel.text = "0";
        } else if (this._lastTimeLeft != this._userModel.timeLeft) {
            this.timeLabel.text = UserInfo.FormatUnlimitedTime((int)this._userModel.timeLeft);
            this._lastTimeLeft = this._userModel.timeLeft;
        }
    }
}
