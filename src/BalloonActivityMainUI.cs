/*
 * Popup for the balloon activity that slides in to show either the description or the rank view,
 * and slides out before hiding. Opening registers for the activity-close event and picks a child
 * by period. A "HotBalloonDown" curve moves the panel to that child's shown position, then the
 * curve's end callback tells the child it has arrived. Closing runs "HotBalloonUp" back to the
 * local origin, then hides through the popup manager and notifies the controller.
 */
using UnityEngine;
using UnityEngine.UI;


public class BalloonActivityMainUI : PopupPanel {

    public BalloonActivityDescUI descUI;
    public Vector2 descUIShownPos;

    public BalloonActivityRankUI rankUI;
    public Vector2 rankUIShownPos;

    bool _isFirstShow;


    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

		MTUnity.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);

        this._isFirstShow = true;
        this.ShowChildUI();
    }

    protected override void OnHideEffectStart() {
        base.OnHideEffectStart();

        MTUnity.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
    }
    
    void ShowChildUI() {
        BalloonActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A);
        if (_controller != null) {
            BalloonActivityUserModel _userModel = _controller.GetUserModel() as BalloonActivityUserModel;
            
            if (_userModel != null) {
                if (_userModel.period == 0) {
                    this.ShowDescUI();
                } else {
                    this.ShowRankUI();
                }
            }
        }

        // Cleared after the first child is shown, so later direct ShowDescUI or ShowRankUI calls
        // pass false and skip the ribbon strike.
        this._isFirstShow = false;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType) {
        // Returns NONE for every way type; the panel's motion comes from the curve templates here.
        return PopupEffectType.NONE;
	}

    void OnActivityClosed(ActivityType type) {
        if (type == ActivityType.DailyEvent_Balloon_A) {
			// Hides only when the panel is active, not already hiding, and the popup anim info
			// flag is false.
			if (this.gameObject.activeInHierarchy && !this.IsHiding() && !(bool)this._popupPanelAnimInfo.data) {
				PopupPanelManager.Current.HideBalloonActivityMainUI(this);
			}
        }
    }

    public void ClosePanel() {
        var _hide = AssetUtility.CreateCurveTemplate("HotBalloonUp");
        _hide.target = base.transform;
        // Negating the current local position makes the curve end at the origin: starting at
        // (0,600) moves by (0,-600).
        _hide.info.distanceX = -base.transform.localPosition.x;
        _hide.info.distanceY = -base.transform.localPosition.y;
        _hide.endCallBack += this.OnHideCurveComplete;
        _hide.isExecute = true;
    }

    void OnHideCurveComplete() {
        PopupPanelManager.Current.HideBalloonActivityMainUI(this);
        BalloonActivityController _controller = MTUnity.Singleton<ActivityManager>.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A);
        // Notifying the controller comes after the hide request, and only once the slide-out curve
        // has finished.
        _controller.OnMainUIClosed();
    }

    public void PlayLevel() {
        // The slide-out starts, but the start box opens immediately without waiting for the curve
        // to finish.
        this.ClosePanel();
        MTUnity.Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromBalloonActivity);
    }

    public void ShowDescUI() {
        this.descUI.Show(this._isFirstShow);

        var _show = AssetUtility.CreateCurveTemplate("HotBalloonDown");
        _show.target = base.transform;
        // Distance is target minus current position: a shown position of (0,50) from (0,800) gives
        // (0,-750). The 1.2-second duration applies only to the description view; the rank view
        // keeps the template duration.
        _show.info.distanceX = this.descUIShownPos.x - base.transform.localPosition.x;
        _show.info.distanceY = this.descUIShownPos.y - base.transform.localPosition.y;
        _show.info.duration = 1.2f;
        _show.endCallBack += this.OnDescUIShown;
        _show.isExecute = true;
    }

    void OnDescUIShown() {
        this.descUI.OnShown();
    }

    public void ShowRankUI() {
        this.rankUI.Show();

        var _show = AssetUtility.CreateCurveTemplate("HotBalloonDown");
        _show.target = base.transform;
        _show.info.distanceX = this.rankUIShownPos.x - base.transform.localPosition.x;
        _show.info.distanceY = this.rankUIShownPos.y - base.transform.localPosition.y;
        _show.endCallBack += this.OnRankUIShown;
        _show.isExecute = true;
    }

    void OnRankUIShown() {
        this.rankUI.OnShown();
    }


    public override bool CanEscape() {
        if (!base.CanEscape()) {
            return false;
        }

        // Escape only starts the slide-out and reports handled; the actual hide happens in
        // OnHideCurveComplete.
        this.ClosePanel();
        return true;
    }
}
