/*
 * Balloon activity decoration for the map play button. It gives the base class the activity type
 * and icon asset path, and publishes itself through a static Instance that is cleared on destroy.
 */
using UnityEngine;

public class BalloonActivityLvBtnDeco : ActivityMapPlayBtnDeco {
    public static BalloonActivityLvBtnDeco Instance { get; private set; }

    protected override void Awake() {
        BalloonActivityLvBtnDeco.Instance = this;
        base.Awake();
    }

    protected override ActivityType GetActivityType() {
        return ActivityType.DailyEvent_Balloon_A;
    }

    protected override string GetAssetPath() {
        return "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonLevelIcon.png";
    }

    void OnDestroy() {
        BalloonActivityLvBtnDeco.Instance = null;
    }
}
