/*
 * Runs a map event in which each won main or bonus level adds one food item to a counter capped at
 * MAX_FOOD_COUNT. Reaching counts 2, 5, 9 and 15 grants a fixed award bundle, and reaching 15
 * marks the event completed. The award helpers grant items right away through the user object.
 * They also record each item in currAwards and hold the on-screen gold and energy changes as delay
 * infos, which the level reward panel later releases. UpdateMapCar spawns, shows, hides or
 * destroys the truck from the activity status and cutscene flags. It also sets flags that
 * CheckMapSceneAutoShow turns into start, close/complete or camera cutscenes. The static
 * DelayOption scans stored config and user data to queue a local mail for a closed event.
 */
using UnityEngine;
using System.Collections.Generic;
using MTUnity;
using MTUnity.Utils;
using CinemaDirector;

public class FoodTruckActivityController : ActivityController
{
	/// <summary>
	/// Cap for foodCount: AddFood does nothing once the count equals it, reaching it sets
	/// isCompleted, and Refresh then closes the activity.
	/// </summary>
	public const int MAX_FOOD_COUNT = 15;

	public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/DailyEventFoodTruck/MapUIFoodTruckBox.prefab";

	public const string ICON_IMG = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckIcon.png";

	public const string LV_BTN_IMG = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckLevelIcon.png";

	public const string MAP_CAR_PREFAB = "Assets/Art/AbResources/DailyEventFoodTruck/DailyEventFoodTruck.prefab";

	public const string SOUND_ICE_CREAN_DROP = "Assets/Art/AbResources/DailyEventFoodTruck/Ice_Cream_Drop_SFX.wav";

    public const string SOUND_ICE_REWARD_FLY_IN = "Assets/Art/AbResources/DailyEventFoodTruck/Reward_Fly_In.wav";

	/// <summary>
	/// One of the name constants below fills {0}; OnCutsceneFinished recognises finished cutscenes
	/// by comparing cutscene.name with these same bare names.
	/// </summary>
	public const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/DailyEventFoodTruck/Cutscenes/{0}.prefab";
	const string _CUTSCENE_START_HOUSE = "E_IceCreamTruck_Start";
	const string _CUTSCENE_START_ISLAND = "E_IceCreamTruck_Start_Island";
	const string _CUTSCENE_CLOSE_HOUSE = "E_IceCreamTruck_End";
	const string _CUTSCENE_CLOSE_ISLAND = "E_IceCreamTruck_End_Island";
	const string _CUTSCENE_COMPLETE_HOUSE = "E_IceCreamTruck_Complete";
	const string _CUTSCENE_COMPLETE_ISLAND = "E_IceCreamTruck_Complete_Island";
	const string _CUTSCENE_CAM_MOVE = "E_IceCreamTruck_CameraMove";

	/// <summary>
	/// Set by AddGold and AddUnlimitEnergy so the gold and energy displays hold back the award
	/// until it is shown. The level reward panel and ClearDelayInfos remove them. Each field keeps
	/// only the most recently created delay info.
	/// </summary>
	public PropertyViewDelayInfo<int> currGoldDelayInfo;
	public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo;

	/// <summary>
	/// Set by OnLevelWin and consumed by ShowLevelReward, which returns true once per win.
	/// </summary>
	bool _needShowLevelRewardUI;

	FoodTruckActivityUserModel _userModel = new FoodTruckActivityUserModel();

	/// <summary>
	/// Stops Init from registering the status handler twice; Close and Kill reset it after
	/// unregistering.
	/// </summary>
	bool _isInited;

	/// <summary>
	/// True from the launch of a start or close cutscene until OnCutsceneFinished sees it end.
	/// While it is set, truck clicks are ignored, no other start or close cutscene starts, and
	/// UpdateMapCar will not destroy the car.
	/// </summary>
	bool _isPlayingCutScene;

	/// <summary>
	/// Every item granted since the last map-scene entry, in grant order; OnEnteredMapScene clears
	/// it and the level reward panel lays it out.
	/// </summary>
	public List<SystemAwardItem> currAwards = new List<SystemAwardItem>();

	public override ActivityType GetActivityType ()
	{
		return ActivityType.DailyEvent_FoodTruck_A;
	}

	public override string GetActivityName ()
	{
		return "冰淇淋卡车活动";
	}

	public override string[] GetABNames ()
	{
        return new string[] { "dailyeventfoodtruck.ab" };
	}

	/// <summary>
	/// Registration happens once, however many times Init is called, until Close or Kill clears
	/// _isInited.
	/// </summary>
	public override void Init ()
	{
		if (!_isInited) {
			EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
			_isInited = true;
		}
	}

	/// <summary>
	/// Reruns the visibility rules on any status change, so entering Visit hides the car and
	/// leaving it shows the car again.
	/// </summary>
	void OnHopEnvStatusChanged(HopEnvStatus status)
	{
		UpdateMapCar();
	}

	/// <summary>
	/// Accepts Completed as well as Started, and also requires the opening cutscene to be done,
	/// assets to be loaded and the current level to be a main or bonus level.
	/// </summary>
	public override bool GetIsShowAwardsInLevel ()
	{
		ActivityStatus status = this.GetActivityStatusInLevel();
		return (status == ActivityStatus.Started || status == ActivityStatus.Completed) 
			&& _userModel.isOpenCutsceneFinished
			&& IsResReady
			&& Singleton<GameManager>.Instance.CurrLevelStatus != null
			&& Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel();
	}

	/// <summary>
	/// The map entry appears only after the opening cutscene finishes, although the truck itself is
	/// shown as soon as that cutscene is triggered.
	/// </summary>
	public override bool GetIsCanShowMapEntry ()
	{
		ActivityStatus status = this.GetActivityStatus();
		return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady;
	}

	public override bool GetIsCanShowLvBtnDeco ()
	{
		ActivityStatus status = this.GetActivityStatus();
		return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady;
	}

	public override ActivityUserModel GetUserModel ()
	{
		return _userModel;
	}

	/// <summary>
	/// After the base class applies server data, the entry button and car are refreshed unless the
	/// event is already closed.
	/// </summary>
	public override void SetUserModelData (MTUnity.Utils.MTJSONObject data, long serverTime)
	{
		base.SetUserModelData (data, serverTime);
		if (!_userModel.isClosed) {
			UpdateBtnStatus();

			UpdateMapCar();
		}
	}

	/// <summary>
	/// Releases any held gold or energy display delay and nulls the fields; does nothing when there
	/// is no current user.
	/// </summary>
	void ClearDelayInfos()
	{
		if (UserInfo.Current != null) {
			if (currGoldDelayInfo != null) {
				UserInfo.Current.goldPropertyView.RemoveDelayInfo (currGoldDelayInfo);
				currGoldDelayInfo = null;
			}

			if (currEnergyDelayInfo != null) {
				UserInfo.Current.energyPropertyView.RemoveDelayInfo (currEnergyDelayInfo);
				currEnergyDelayInfo = null;
			}
		}
	}

	/// <summary>
	/// Awards depend on the new count: 2 gives one random start prop and 3600 unlimited energy. 5
	/// gives one Spoon and 3600. 9 gives one of each start prop from Stripe to ColorBomb, plus a
	/// Spoon and 3600. 15 gives 500 of the Diamond item, one of each start prop and 7200. Each
	/// bundle is reported with stage 1 to 4. Example: a count of 4 becomes 5, granting Spoon plus
	/// 3600 as stage 2.
	/// </summary>
	void AddFood()
	{
		if (_userModel.foodCount == MAX_FOOD_COUNT)
			return;

		// Consumed by the next UpdateMapCar call, which picks the customer tier for the new count.
		_shouldRefreshCustomers = true;
		_userModel.AddFood();

		if (_userModel.foodCount == 2) {
			List<SystemAwardItem> trackRewards = new List<SystemAwardItem>();
			int min = (int)StartPropType.Stripe;
			int max = (int)StartPropType.ColorBomb;
			// Random.Range(int, int) excludes its upper bound, so the +1 lets ColorBomb be drawn.
			// Every value from Stripe to ColorBomb is a candidate.
			StartPropType randomStartPropType = (StartPropType)Random.Range (min, max + 1);
			trackRewards.Add(AddStartProp (randomStartPropType, 1));
			trackRewards.Add(AddUnlimitEnergy(3600));
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 1, trackRewards);
		} else if (_userModel.foodCount == 5) {
			List<SystemAwardItem> trackRewards = new List<SystemAwardItem>();
			trackRewards.Add(AddProp (PropsType.Spoon, 1));
			trackRewards.Add(AddUnlimitEnergy(3600));
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 2, trackRewards);
		} else if (_userModel.foodCount == 9) {
			List<SystemAwardItem> trackRewards = new List<SystemAwardItem>();
			int min = (int)StartPropType.Stripe;
			int max = (int)StartPropType.ColorBomb;
			for (int i = min; i <= max; i++) {
				StartPropType tempStartPropType = (StartPropType)i;
				trackRewards.Add(AddStartProp (tempStartPropType, 1));
			}
			trackRewards.Add(AddProp (PropsType.Spoon, 1));
			trackRewards.Add(AddUnlimitEnergy(3600));
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 3, trackRewards);
		} else if (_userModel.foodCount == MAX_FOOD_COUNT) {
			List<SystemAwardItem> trackRewards = new List<SystemAwardItem>();
			trackRewards.Add(AddGold(500));
			int min = (int)StartPropType.Stripe;
			int max = (int)StartPropType.ColorBomb;
			for (int i = min; i <= max; i++) {
				StartPropType tempStartPropType = (StartPropType)i;
				trackRewards.Add(AddStartProp (tempStartPropType, 1));
			}
			trackRewards.Add(AddUnlimitEnergy(7200));
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 4, trackRewards);
		}

		// The early return above means this only sees 15 on the call that just reached it.
		if (_userModel.foodCount >= MAX_FOOD_COUNT) {
			_userModel.isCompleted = true;
		}
	}

	/// <summary>
	/// Each Add helper builds the item, appends it to currAwards, grants it with the
	/// FoodTruckActivity source and returns it for the tracker list.
	/// </summary>
	SystemAwardItem AddStartProp(StartPropType type, int num)
	{
		SystemAwardItem item = new SystemAwardItem(SysteItemType.StartProp, type, num);
		currAwards.Add(item);
		Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.FoodTruckActivity);
		return item;
	}

	SystemAwardItem AddProp(PropsType type, int num)
	{
		SystemAwardItem item = new SystemAwardItem(SysteItemType.Prop, type, num);
		currAwards.Add(item);
		Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.FoodTruckActivity);
		return item;
	}

	SystemAwardItem AddUnlimitEnergy(int time)
	{
		SystemAwardItem item = new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, time);
		currAwards.Add(item);
		// The delay info is created before the grant and with float.MaxValue, and it is removed
		// explicitly by the reward panel or ClearDelayInfos.
		currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), true);
		Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.FoodTruckActivity);
		return item;
	}

	SystemAwardItem AddGold(int num)
	{
		// The gold award uses the Diamond item type; its amount also goes into the gold display
		// delay.
		SystemAwardItem item = new SystemAwardItem(SysteItemType.Diamond, 0, num);
		currAwards.Add(item);
		currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, true);
		Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.FoodTruckActivity);
		return item;
	}

	/// <summary>
	/// Refreshes whichever of the map entry and level button decoration currently exist.
	/// </summary>
	void UpdateBtnStatus()
	{
		if (FoodTruckActivityEntry.Instance != null) {
			FoodTruckActivityEntry.Instance.UpdateView();
		}

		UpdateLvBtnDecoStatus();
	}

	public override void UpdateLvBtnDecoStatus ()
	{
		if (FoodTruckActivityLvBtnDeco.Instance != null) {
			FoodTruckActivityLvBtnDeco.Instance.UpdateView ();
		}
	}

	public override void OnEnteredMapScene ()
	{
		base.OnEnteredMapScene ();
		currAwards.Clear();
		ClearDelayInfos();
		UpdateBtnStatus();

		UpdateMapCar();
	}

	protected override void OnABDownloadComplete ()
	{
		base.OnABDownloadComplete ();
		UpdateBtnStatus();

		UpdateMapCar();
	}

	IcecreamCar _mapCar;
	/// <summary>
	/// Only acts in the map scene. The car is kept while Started, or while the event is closed or
	/// completed but its close cutscene is not finished, so that cutscene still has a car to play
	/// on.
	/// </summary>
	void UpdateMapCar()
	{
		if (!Singleton<GameManager>.Instance.IsActiveMapScene())
			return;
		
		if (GetActivityStatus() == ActivityStatus.Started
			|| ((_userModel.isClosed && !_userModel.isCloseCutsceneFinished)
				|| (_userModel.isCompleted && !_userModel.isCloseCutsceneFinished))
			)
		{
			// The car is loaded only once assets are ready. _mapCar comes from
			// IcecreamCar.instance rather than the clone, while the click handler is attached to
			// the clone.
			if (_mapCar == null && IsResReady)
			{
				var asset = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(MAP_CAR_PREFAB);
				if (asset != null) {
					var clone = Object.Instantiate<GameObject>(asset);
					clone.name = "DailyEventFoodTruck";
					_mapCar = IcecreamCar.instance;

					EventTriggerListener.Get(clone).onClick += OnFoodTruckClicked;
				}
			}

			if (_mapCar != null)
			{
				if (HopEnvController.Current != null)
				{
					HopEnvStatus currStatus = HopEnvController.Current.Status;
					// Hidden in Visit status; otherwise shown only after the opening cutscene has
					// been triggered.
					if (currStatus == HopEnvStatus.Visit)
					{
						_mapCar.gameObject.SetActive(false);
					}
					else
					{
						_mapCar.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);

						// Customer tiers: counts 1–2 give tier 1, 3–5 give 2, 6–8 give 3, 9–11
						// give 4 and 12–14 give 5; 0 and 15 leave customers as they are. Example:
						// count 7 gives RefreshCustomer(3).
						if(_shouldRefreshCustomers)
						{
							if(_userModel.foodCount == 1 || _userModel.foodCount == 2)
							{
								_mapCar.RefreshCustomer(1);
							}
							else if(_userModel.foodCount == 3 || _userModel.foodCount == 4 || _userModel.foodCount == 5)
							{
								_mapCar.RefreshCustomer(2);
							}
							else if(_userModel.foodCount == 6 || _userModel.foodCount == 7 || _userModel.foodCount == 8)
							{
								_mapCar.RefreshCustomer(3);
							}
							else if(_userModel.foodCount == 9 || _userModel.foodCount == 10 || _userModel.foodCount == 11)
							{
								_mapCar.RefreshCustomer(4);
							}
							else if(_userModel.foodCount == 12 || _userModel.foodCount == 13 || _userModel.foodCount == 14)
							{
								_mapCar.RefreshCustomer(5);
							}

							_shouldRefreshCustomers = false;

							// A camera move is queued only when the count enters a new tier (1, 3,
							// 6, 9, 12) on the House map; CheckMapSceneAutoShow plays it.
							if(_userModel.foodCount == 1 || _userModel.foodCount == 3 || _userModel.foodCount == 6 || _userModel.foodCount == 9 || _userModel.foodCount == 12)
							{
								if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
								{
									_shouldMoveCamera = true;
								}
							}
						}
					}
				}
			}

		}
		else
		{
			// The car is destroyed only after the close cutscene has both been launched and
			// finished playing.
			if (_mapCar != null && _userModel.isCloseCutsceneFinished
				&& !_isPlayingCutScene)
			{
				Object.DestroyImmediate(_mapCar.gameObject, true);
				_mapCar = null;
			}
		}
	}

	/// <summary>
	/// When the base refresh succeeds but the event is completed, the activity is closed and false
	/// is returned.
	/// </summary>
	public override bool Refresh (float delta)
	{
		if (base.Refresh (delta))
		{
			if (_userModel.isCompleted)
			{
				Close(false);

				return false;
			}

			return true;
		}

		return false;
	}

	bool _shouldMoveCamera;
	/// <summary>
	/// Tries the start cutscene, then the close cutscene, then the camera move, and returns true
	/// for the first that fires. The camera flag is cleared even when the current map is no longer
	/// House.
	/// </summary>
	public override bool CheckMapSceneAutoShow ( MapType mapType )
	{
		if (mapType == MapType.House || mapType == MapType.Island)
		{
			if (CheckStartCutscenePlay())
			{
				return true;
			}

			if (CheckCloseCutscenePlay())
			{
				return true;
			}

			if(_shouldMoveCamera)
			{
				if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
				{
					CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CAM_MOVE), CutsceneStartType.OtherNoBlock, true);
				}
				
				_shouldMoveCamera = false;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Shows the map-switch loading animation and changes to the House map from its callback.
	/// </summary>
	private void LoadHouseMap()
	{
		LoadingTips.Instance.Show(true, GotoHouseMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
	}

	private void GotoHouseMap()
	{
		HopEnvController.Current.ChangeMap(MapType.House.ToString());
	}

	/// <summary>
	/// Needs loaded assets, an existing car, an unfinished opening, no cutscene playing and time
	/// left above 0. isOpenCutsceneTriggered is set before playing, which keeps the car visible in
	/// later UpdateMapCar calls.
	/// </summary>
	bool CheckStartCutscenePlay()
	{
		if (IsResReady)
		{
			if (_mapCar != null)
			{
				if (!_userModel.isOpenCutsceneFinished)
				{
					if (!_isPlayingCutScene)
					{

						if (_userModel.timeLeft > 0)
						{
							_isPlayingCutScene = true;
							_userModel.isOpenCutsceneTriggered = true;
							_mapCar.gameObject.SetActive(true);
							EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
							if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
							{
								CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_HOUSE), CutsceneStartType.Event, true);
							}
							else if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
							{
								CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_ISLAND), CutsceneStartType.Event, true);
							}
							Tracker.Instance.TrackOpenIceTruck(GetConfig().Id);

							CheckUnlockCharacters();

							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// isCloseCutsceneFinished is set at launch, so the close cutscene never repeats, and car
	/// destruction waits on _isPlayingCutScene instead. Customers are cleared with tier 0, and a
	/// completed event plays the Complete variant instead of End.
	/// </summary>
	bool CheckCloseCutscenePlay()
	{
		if (IsResReady)
		{
			if (_mapCar != null)
			{
				if (_userModel.isClosed)
				{
					if (!_isPlayingCutScene)
					{

						if (!_userModel.isCloseCutsceneFinished)
						{
							_isPlayingCutScene = true;
							_userModel.isCloseCutsceneFinished = true;
							
							if(_mapCar != null)
							{
								_mapCar.RefreshCustomer(0);
							}

							EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

							if (_userModel.isCompleted)
							{
								if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
								{
									CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_COMPLETE_HOUSE), CutsceneStartType.Event, true);
								}
								else if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
								{
									CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_COMPLETE_ISLAND), CutsceneStartType.Event, true);
								}
							}
							else
							{
								if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
								{
									CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_HOUSE), CutsceneStartType.Event, true);
								}
								else if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
								{
									CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_ISLAND), CutsceneStartType.Event, true);
								}
							}
						
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Other cutscenes, such as the camera move, fall through both branches and leave the handler
	/// registered.
	/// </summary>
	void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
	{
		if (cutscene.name == _CUTSCENE_START_HOUSE || cutscene.name == _CUTSCENE_START_ISLAND)
		{
			EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
			_userModel.isOpenCutsceneFinished = true;
			_isPlayingCutScene = false;
			
			UpdateBtnStatus();

			// After the opening, the main UI pops up unless the activity is already Completed.
			if(GetActivityStatus() != ActivityStatus.Completed)
			{
				PopupPanelManager.Current.ShowFoodTruckActivityMainUI(true);
			}

			EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
		}
		else if(cutscene.name == _CUTSCENE_CLOSE_HOUSE || cutscene.name == _CUTSCENE_COMPLETE_HOUSE
			|| cutscene.name == _CUTSCENE_CLOSE_ISLAND || cutscene.name == _CUTSCENE_COMPLETE_ISLAND)
		{
			EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
			_isPlayingCutScene = false;
			UpdateBtnStatus();
			// Now that _isPlayingCutScene is false, this call can destroy the car.
			UpdateMapCar();
		}
	}

	bool _shouldRefreshCustomers;
	/// <summary>
	/// Food is added only while Started, after the opening cutscene, and for main or bonus levels.
	/// </summary>
	public override void OnLevelWin ()
	{
		if (GetActivityStatus() == ActivityStatus.Started
			&& _userModel.isOpenCutsceneFinished
			&& Singleton<GameManager>.Instance.CurrLevelStatus != null
			&& Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel())
		{
			AddFood();
			_needShowLevelRewardUI = true;
		}
	}

	public override bool ShowLevelReward ()
	{
		if (_needShowLevelRewardUI) {
			_needShowLevelRewardUI = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Already-closed events are ignored. If the opening was triggered but assets are not ready,
	/// nothing happens and the activity stays open until a later call.
	/// </summary>
	public override void Close (bool byServer)
	{
		if (!_userModel.isClosed) {
			if (IsResReady || !_userModel.isOpenCutsceneTriggered) {
				base.Close (byServer);
				_isInited = false;
				EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
				UpdateBtnStatus();
				UpdateMapCar();
			}
		}
	}

	/// <summary>
	/// Like Close but without the asset check. It also drops any pending reward screen and customer
	/// refresh, and sets hasSentMail so DelayOption sends no mail for this event.
	/// </summary>
	public override void Kill ()
	{
		if (!_userModel.isClosed) {
			base.Kill ();
			_isInited = false;
			EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
			_needShowLevelRewardUI = false;
			_shouldRefreshCustomers = false;
			_userModel.hasSentMail = true;
			UpdateBtnStatus();
			UpdateMapCar();
		}
	}

	/// <summary>
	/// Clicks during a cutscene are ignored, and the car itself decides through IsCanClick.
	/// </summary>
	void OnFoodTruckClicked(GameObject go)
	{
		if (!_isPlayingCutScene) {
			if (_mapCar.IsCanClick())
				PopupPanelManager.Current.ShowFoodTruckActivityMainUI (false);
		}
	}

	/// <summary>
	/// Runs only on House or Island. Among food truck entries whose stored data is closed and had
	/// its opening triggered, it picks the latest startAt, with ties going to the higher
	/// activityID. Example: closed entries with startAt 100 and 200 resolve to 200. Only that entry
	/// is checked. If it has not sent mail and its lastRefreshTime lies on an earlier local day,
	/// the mail is added and hasSentMail is written into its data.
	/// </summary>
	public static void DelayOption(MTJSONObject localConf, MTJSONObject localUserData)
	{
		if(Singleton<GameManager>.Instance.User.CurrentMap == MapType.House || Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
		{
			MTJSONObject theConf = null;
			MTJSONObject theData = null;
			
			if (localConf != null && localUserData != null)
			{
				foreach (MTJSONObject activityConf in localConf.list)
				{
					string typeName = activityConf.GetString("type", string.Empty);
					if (typeName == ActivityType.DailyEvent_FoodTruck_A.ToString())
					{
						int activityID = activityConf.GetInt("activityID");
						MTJSONObject activityData = localUserData.Get(activityID.ToString());
						if (activityData != null)
						{
							bool isClosed = activityData.GetBool("isClosed");
							bool isOpenCutsceneTriggered = activityData.GetBool("isOpenCutsceneTriggered");
							
							if (isClosed && isOpenCutsceneTriggered)
							{
								if (theConf == null)
								{
									theConf = activityConf;
									theData = activityData;
								}
								else
								{
									long startAt = activityConf.GetLong("startAt", 0);
									long compareStartAt = theConf.GetLong("startAt", 0);
									if (startAt > compareStartAt)
									{
										theConf = activityConf;
										theData = activityData;
									}
									else if(startAt == compareStartAt)
									{
										if(activityConf.GetInt("activityID") > theConf.GetInt("activityID"))
										{
											theConf = activityConf;
											theData = activityData;
										}
									}
								}
							}
						}
					}
				}
			}
			
			if (theConf != null && theData != null)
			{
				if (!theData.GetBool("hasSentMail"))
				{
					var lastClosedTime = theData.GetLong("lastRefreshTime");
					if (TimeManager.IsCrossDayLocal(lastClosedTime, false))
					{
						MailManager.current.AddLocalMail("Localmail_FoodTruck");
						theData.Add("hasSentMail", true);
					}
				}
			}
		}
	}

}
