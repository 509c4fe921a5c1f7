/*
 * Map-screen button for the food truck event. It registers itself as Instance on Awake so the
 * controller can call UpdateView. It shows only when the manager allows the entry and the icon
 * sprite has loaded. Each frame while Started it updates a countdown label, and clicking it opens
 * the main UI.
 */
using UnityEngine;
using UnityEngine.UI;
using MTUnity;
using MTUnity.Utils;
using CinemaDirector;

public class FoodTruckActivityEntry : ActivityEntry
{
	public static FoodTruckActivityEntry Instance { get; private set; }
	
	public Text timeLabel;
	public Image icon;
	
	protected override void Awake ()
	{
		base.Awake();
		
		Instance = this;
		
		this.UpdateView ();
	}
	
	public void UpdateView()
	{
		var controller = Singleton<ActivityManager>.Instance.GetController (ActivityType.DailyEvent_FoodTruck_A, false);

		if (controller != null)
		{
			// The icon is loaded once, after assets are ready; without a sprite the button stays
			// hidden even when the entry is allowed.
			if (icon.sprite == null && controller.IsResReady)
			{
				icon.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(FoodTruckActivityController.ICON_IMG);
			}
			if (Singleton<ActivityManager>.Instance.GetIsShowMapEntry(GetActivityType()))
			{
				if (icon.sprite == null)
				{
					Hide (false);
				}
				else
				{
					Show();
				}
			}
			else
			{
				Hide(false);
			}
		}
	}
	
	double _lastTimeLeft;
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();

		ActivityStatus status = Singleton<ActivityManager>.Instance.GetActivityStatus(ActivityType.DailyEvent_FoodTruck_A);
		if (status == ActivityStatus.Started)
		{
			IActivityController controller = Singleton<ActivityManager>.Instance.GetController (ActivityType.DailyEvent_FoodTruck_A, false);
			ActivityUserModel userModel = controller.GetUserModel();
			// The label is reformatted only when timeLeft changes; _lastTimeLeft starts at 0, so
			// the first nonzero value is written.
			if (userModel != null && _lastTimeLeft != userModel.timeLeft)
			{
				timeLabel.text = UserInfo.FormatUnlimitedTime((int)userModel.timeLeft);				
				_lastTimeLeft = userModel.timeLeft;
			}
		}
	}

	public override void OnClick ()
	{
		base.OnClick ();

		PopupPanelManager.Current.ShowFoodTruckActivityMainUI (false);
	}

	public override ActivityType GetActivityType ()
	{
		return ActivityType.DailyEvent_FoodTruck_A;
	}
}
