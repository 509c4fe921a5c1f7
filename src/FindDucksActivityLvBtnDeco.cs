/*
 * Level-button decoration for the duck event: it supplies the activity type and icon asset path to
 * its base class and exposes a static Instance for the controller's refresh calls.
 */
using UnityEngine;

public class FindDucksActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static FindDucksActivityLvBtnDeco Instance { get; private set; }

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    protected override string GetAssetPath()
    {
        return FindDucksActivityController.LV_BTN_IMG;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
