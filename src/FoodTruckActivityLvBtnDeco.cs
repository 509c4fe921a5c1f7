/*
 * Level-button decoration for the event that gives the base class its activity type and image
 * path, and exposes itself as Instance for the controller until destroyed.
 */
using UnityEngine;

public class FoodTruckActivityLvBtnDeco : ActivityMapPlayBtnDeco {
	public static FoodTruckActivityLvBtnDeco Instance { get; private set; }

	protected override void Awake ()
	{
		Instance = this;
		base.Awake ();
	}

	protected override ActivityType GetActivityType ()
	{
		return ActivityType.DailyEvent_FoodTruck_A;
	}

	protected override string GetAssetPath ()
	{
		return FoodTruckActivityController.LV_BTN_IMG;
	}

	void OnDestroy()
	{
		Instance = null;
	}
}
