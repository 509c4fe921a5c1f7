/*
 * Level-button decoration for the lucky streak, which the controller refreshes through the static
 * Instance that Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class LuckyStreakActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static LuckyStreakActivityLvBtnDeco Instance
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_LuckyStreak;
    }

    protected override string GetAssetPath()
    {
        return LuckyStreakActivityController.LV_BTN_IMG;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
