/*
 * Runs one toy-car racing event on top of the shared activity base. It gates the map entry, the
 * level-button decoration and in-level scoring on status, cutscene flags, period and the chosen
 * car. It plays an opening cutscene on the first house or island visit and a win or lose closing
 * cutscene once the event is closed, and it adds level scores that unlock personal and team award
 * tiers. Config and user data that arrive while the event runs or a cutscene plays are parked, and
 * CheckNextToyCarRacingActivity applies them after the closing flow ends. Award payout credits the
 * user first and then shows a gift box that shares the held gold and energy display changes.
 */
using System.Collections.Generic;
using UnityEngine;
using MTUnity;
using MTUnity.Utils;
using CinemaDirector;

public class ToyCarRacingActivityController : ActivityController
{
    /// <summary>
    /// Asset paths loaded through AssetBundleManager; the {0} templates are filled with
    /// string.Format.
    /// </summary>
    public const string MAP_CAR_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/MapToyCar.prefab";
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Main.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Start.prefab";
    public const string SELECT_TEAM_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Choose.prefab";
    public const string START_RACE_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Joined.prefab";
    public const string MAP_ENTRY_NOT_JOINED_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_NoJoin.prefab";
    public const string RED_PILLOW_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/RedPillow.prefab";
    public const string MAP_ENTRY_JOINED_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_Join.prefab";
    public const string BTN_DECO_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarLvDecoIcon{0}.prefab";
    public const string LEVEL_UI_QUIT_CONFIRM = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_GiveUp.prefab";
    public const string UI_CAR_SPINE_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCar_Spine{0}.prefab";
    /// <summary>
    /// Filled with the award box id: 1 to 3 for personal tiers and 4 for the team award, so id 2
    /// loads ToyCar_GiftBox2.prefab.
    /// </summary>
    public const string UI_GIFT_BOX_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCar_GiftBox{0}.prefab";
    /// <summary>
    /// Init subscribes UpdateBtnStatus to this event name and OnClosed unsubscribes it.
    /// </summary>
    public const string EVT_PERIOD_CHANGED = "ToyCarRacingActivityController.EVT_PERIOD_CHANGED";
    public const string LEVEL_GRID_EFFECT_PATH = "Assets/Art/AbResources/Activity/DailyEventToyCar/LevelGridEffects/actinity_Car_brick{0}.prefab";

    // Cutscene
    private const string _CUTSCENE_OPEN_HOUSE = "E_DailyEvent_RaceTrack_Start";
    private const string _CUTSCENE_OPEN_ISLAND = "E_DailyEvent_RaceTrack_Start_Island";
    private const string _CUTSCENE_WIN_CLOSE_HOUSE = "E_DailyEvent_RaceTrack_Winner";
    private const string _CUTSCENE_WIN_CLOSE_ISLAND = "E_DailyEvent_RaceTrack_Winner_Island";
    private const string _CUTSCENE_LOSE_CLOSE_HOUSE = "E_DailyEvent_RaceTrack_NonWinner";
    private const string _CUTSCENE_LOSE_CLOSE_ISLAND = "E_DailyEvent_RaceTrack_NonWinner_Island";
    /// <summary>
    /// Filled with one of the cutscene names above. OnCutsceneFinished compares cutscene.name with
    /// the bare names, so each cutscene object's name has to equal its constant.
    /// </summary>
    public const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/Activity/DailyEventToyCar/Cutscenes/{0}.prefab";

    public const int NPC_GROUP_COUNT = 4;
    public const int NPC_COUNT = 4;

    /// <summary>
    /// Set by AddAwardsToUser for boxed diamond awards and handed to the gift view; ClearDelayInfos
    /// releases it and sets it back to null when the map scene is entered.
    /// </summary>
    public PropertyViewDelayInfo<int> currGoldDelayInfo;
    public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo;

	/// <summary>
	/// Holds the event's persisted state. GetUserModel returns it, and
	/// CheckNextToyCarRacingActivity resets and refills it for the next event.
	/// </summary>
	private ToyCarRacingActivityUserModel _userModel = new ToyCarRacingActivityUserModel();

    /// <summary>
    /// True from the moment a cutscene is started until OnCutsceneFinished sees it end. It blocks a
    /// second cutscene and makes SetConfigData and SetUserModelData park incoming data.
    /// </summary>
    private bool _isPlayingCutScene = false;
    /// <summary>
    /// Set false when a level adds score and set true again when the pillow flight ends or a new
    /// level starts; the award panel auto-show waits for it.
    /// </summary>
    private bool _flyPillowComplete = true;
    /// <summary>
    /// Set by OnLevelWin and OnLevelComplete when in-level awards apply, and cleared on entering
    /// the map scene.
    /// </summary>
    private bool _needShowLevelRewardUI = false;
    /// <summary>
    /// Keeps Init from registering its listeners twice. OnClosed clears it, so a reopened event
    /// registers them again.
    /// </summary>
    private bool _isInited = false;

    /// <summary>
    /// Data parked by SetConfigData and SetUserModelData; CheckNextToyCarRacingActivity applies it
    /// and sets these fields back to null and zero.
    /// </summary>
    private MTJSONObject _nextActivityConfig = null;
    private MTJSONObject _nextActivityUserData = null;
    private long _nextActivityServerTime = 0;

    /// <summary>
    /// Red elements counted for the current level. OnLevelWin stores the count and OnLevelComplete
    /// adds only the rise, so the same elements are never scored twice; a value above zero drives
    /// the pillow flight.
    /// </summary>
    private int _scoreLastLevel = 0;

    /// <summary>
    /// 获得类型
    /// </summary>
	public override ActivityType GetActivityType()
	{
		return ActivityType.ToyCarEvent;
	}

    /// <summary>
    /// 获得活动名
    /// </summary>
	public override string GetActivityName()
	{
		return "赛车活动";
	}

    /// <summary>
    /// 获得ABName
    /// </summary>
    public override string[] GetABNames()
    {
        // The event's own bundle plus the shared head-portrait bundle.
        return new string[] {"dailyeventtoycar.ab", ActivityController.FB_HEAD_PORTRAIT_AB_NAME};
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        // Guard so repeated Init calls add no duplicate listeners: map-car visibility follows
        // HopEnv status and the buttons follow period changes.
        if (!_isInited)
        {
            EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            EventManager.RegisterEvent(EVT_PERIOD_CHANGED, UpdateBtnStatus);

            // Starts unblocked, so no pillow flight is pending when the award panel auto-show is
            // checked.
            _flyPillowComplete = true;
            _isInited = true;
        }
    }

    /// <summary>
    /// 开始
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Gives each NPC without a head picture a random path from FB_HEAD_PIC_PATHES, with no
        // index used twice in this pass. The retry loop ends only while an unused index remains,
        // so the path count must be at least the number of NPCs being filled.
        List<int> headIndices = new List<int>();
        if (ActivityController.FB_HEAD_PIC_PATHES != null)
        {
            int pathCount = ActivityController.FB_HEAD_PIC_PATHES.Length;
            int count = _userModel.npcs.Count;
            for (int i = 0; i < count; ++i)
            {
                if (string.IsNullOrEmpty(_userModel.npcs[i].headPicPath))
                {
                    int headIndex = UnityEngine.Random.Range(0, pathCount);
                    while (headIndices.Contains(headIndex))
                    {
                        headIndex = UnityEngine.Random.Range(0, pathCount);
                    }
                    _userModel.npcs[i].headPicPath = ActivityController.FB_HEAD_PIC_PATHES[headIndex];
                    headIndices.Add(headIndex);
                }
            }
        }
    }

    /// <summary>
    /// 当Hop环境状态发生变化时
    /// </summary>
    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // Visit status hides the map car, so visibility is worked out again on every status
        // change.
        this.UpdateMapCar();
    }

    /// <summary>
    /// 获取是否要在关卡界面显示奖励
    /// </summary>
    public override bool GetIsShowAwardsInLevel()
    {
        // In-level awards need all of these: Started status in the level, the opening cutscene
        // done, resources ready, a main or bonus level, period 1 and a chosen car (carId above 0).
        // OnLevelWin and OnLevelComplete score only when this is true.
        ActivityStatus status = this.GetActivityStatusInLevel();
        return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && this.IsResReady && Singleton<GameManager>.Instance.CurrLevelStatus != null && Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel() && _userModel.period == 1 && _userModel.carId > 0;
    }

    /// <summary>
    /// 是否可以显示入口按钮
    /// </summary>
    public override bool GetIsCanShowMapEntry()
    {
        ActivityStatus status = this.GetActivityStatus();
        // TimeUp is accepted as well, so the entry stays on the map after time runs out while the
        // event is not yet closed.
        return (status == ActivityStatus.Started || status == ActivityStatus.TimeUp) && _userModel.isOpenCutsceneFinished && this.IsResReady;
    }

    /// <summary>
    /// 是否可以显示关卡按钮下的装饰
    /// </summary>
    /// <returns></returns>
    public override bool GetIsCanShowLvBtnDeco()
    {
        ActivityStatus status = this.GetActivityStatus();
        // Same conditions as the in-level award check, except that it reads the map-side status
        // and needs no current level.
        return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && this.IsResReady && _userModel.period == 1 && _userModel.carId > 0;
    }

    /// <summary>
    /// 获取用户数据类
    /// </summary>
    /// <returns></returns>
	public override ActivityUserModel GetUserModel()
	{
		return this._userModel;
	}

    /// <summary>
    /// 设置配置数据
    /// </summary>
    public override void SetConfigData(MTJSONObject data)
    {
        // Data is applied at once only in Opened status, or when Closed with the closing cutscene
        // done and nothing playing. Otherwise it is parked: Started parks it, and Closed before
        // the closing cutscene has played also parks it.
        ActivityStatus status = this.GetActivityStatus();
        if ((status != ActivityStatus.Closed || !_userModel.isCloseCutsceneFinished || _isPlayingCutScene) && status != ActivityStatus.Opened)
        {
            _nextActivityConfig = data;
        }
        else
        {
            base.SetConfigData(data);
        }
    }

    /// <summary>
    /// 设置用户数据
    /// </summary>
    public override void SetUserModelData(MTJSONObject data, long serverTime)
    {
        ActivityStatus status = this.GetActivityStatus();
        // Same deferral rule as SetConfigData; the server time is parked together with the data.
        if ((status != ActivityStatus.Closed || !_userModel.isCloseCutsceneFinished || _isPlayingCutScene) && status != ActivityStatus.Opened)
        {
            _nextActivityUserData = data;
            _nextActivityServerTime = serverTime;
        }
        else
        {
            base.SetUserModelData(data, serverTime);
            if (!_userModel.isClosed)
            {
                // A positive server time carries lastDayPassedLevelCount over from the last closed
                // toy-car model, if there is one.
                if (serverTime > 0)
                {
                    ToyCarRacingActivityUserModel lastCloseUserModel = Singleton<ActivityManager>.Instance.GetLastCloseUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
                    if (lastCloseUserModel != null)
                    {
                        _userModel.lastDayPassedLevelCount = lastCloseUserModel.lastDayPassedLevelCount;
                    }
                }
                this.UpdateBtnStatus();
            }
        }
    }

    /// <summary>
    /// 查看是否有下一个赛车活动
    /// </summary>
    private void CheckNextToyCarRacingActivity()
    {
        // Does nothing unless a config was parked. Both old models are serialized before they are
        // overwritten. The user model is Reset before the parked data is applied, so the data
        // lands on a fresh model. Both Set calls run after the closing flow has cleared
        // _isPlayingCutScene.
        if (_nextActivityConfig != null)
        {
            Singleton<ActivityManager>.Instance.GetActivityConfigDataModel().Serialize();

            this.SetConfigData(_nextActivityConfig);
            _nextActivityConfig = null;

            // Writes the old user data locally before Reset clears the model.
            Singleton<ActivityManager>.Instance.GetActivityUserModel().SerializeToJson(UserDataSerializeType.Local);
            
            this.GetUserModel().Reset();
            this.SetUserModelData(_nextActivityUserData, _nextActivityServerTime);
            _nextActivityUserData = null;
            _nextActivityServerTime = 0;
        }
    }

    /// <summary>
    /// 清空ViewDeplayInfos
    /// </summary>
    public void ClearDelayInfos()
    {
        // Returns the gold and energy counters to their real values by releasing the held changes.
        // The null checks make a repeat call do nothing.
        if (UserInfo.Current != null)
        {
            if (currGoldDelayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(currGoldDelayInfo);
                currGoldDelayInfo = null;
            }

            if (currEnergyDelayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                currEnergyDelayInfo = null;
            }
        }
    }

    /// <summary>
    /// 发奖
    /// </summary>
    public void SendAwards(int id, List<SystemAwardItem> awards, Transform giftBoxStartContainer = null)
    {
        // Credits the items before building the view, so the delay infos the view receives already
        // exist. With id 0 the user is credited but no box is shown and no delay info is made.
        this.AddAwardsToUser(id, awards);
        this.ShowOpenGiftView(id, awards, giftBoxStartContainer);
    }

    /// <summary>
    /// 增加奖励到用户
    /// </summary>
    private void AddAwardsToUser(int id, List<SystemAwardItem> awards)
    {
        if (awards != null)
        {
            foreach (SystemAwardItem item in awards)
            {
                // Every item is credited whatever the id; the id only decides whether the display
                // change is held.
                Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.ToyCarActivity);
                // Only boxed rewards (id above 0) hold the gold or energy display change, so it
                // can be released by the gift view. Only the last delay info of each kind is kept;
                // an earlier energy one is released.
                if (id > 0)
                {
                    if (item.type == SysteItemType.Diamond)
                    {
                        PropertyViewDelayInfo<int> delayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, true);
                        currGoldDelayInfo = delayInfo;
                    }
                    else if (item.type == SysteItemType.Energy)
                    {
                        PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), true);
                        UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                        currEnergyDelayInfo = delayInfo;
                    }
                    else if (item.type == SysteItemType.UnlimitEnergy)
                    {
                        PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), true);
                        UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                        currEnergyDelayInfo = delayInfo;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 显示开奖界面
    /// </summary>
    private void ShowOpenGiftView(int id, List<SystemAwardItem> awards, Transform giftBoxStartContainer = null)
    {
        // id 0, used for merged personal awards, shows no view. Otherwise the box prefab for that
        // id is spawned under the container with a reset local position, scale and rotation.
        if (id > 0)
        {
            GameObject giftBoxObj = GameObject.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(string.Format(ToyCarRacingActivityController.UI_GIFT_BOX_TEMPLETE, id.ToString())));
            giftBoxObj.transform.SetParent(giftBoxStartContainer);
            giftBoxObj.transform.localPosition = Vector3.zero;
            giftBoxObj.transform.localScale = Vector3.one;
            giftBoxObj.transform.localEulerAngles = Vector3.zero;

            Spine.Unity.SkeletonGraphic skeletonGraphic = null;
            // Boxes 1 to 3 carry the Spine graphic on their root and pick the skin "bao_" plus the
            // id; box 4 keeps it on a child named "Spine". The zero mixes make strike to still1
            // and still1 to shou switch with no blend.
            if (id < 4)
            {
                skeletonGraphic = giftBoxObj.GetComponent<Spine.Unity.SkeletonGraphic>();
                skeletonGraphic.Skeleton.SetSkin("bao_" + id);
                skeletonGraphic.AnimationState.Data.SetMix("strike", "still1", 0);
            }
            else
            {
                skeletonGraphic = giftBoxObj.transform.Find("Spine").GetComponent<Spine.Unity.SkeletonGraphic>();
            }

            skeletonGraphic.AnimationState.Data.DefaultMix = 0;
            skeletonGraphic.AnimationState.Data.SetMix("still1", "shou", 0);

            // The current delay infos go to the view, which can then release the held gold and
            // energy changes.
            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(awards, giftBoxObj.transform, currGoldDelayInfo, currEnergyDelayInfo, null, string.Empty, true));
            // Subscribed once per shown box; OnOpenGiftViewClosed unsubscribes when a toy-car gift
            // view closes.
            EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
    }

    /// <summary>
    /// 当开奖界面关闭时
    /// </summary>
    private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        // Gift views from other sources are ignored and stay subscribed.
        if (sourceType == RewardBoxSourceType.ToyCarActivity)
        {
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);

            // Only the box shown after the closing cutscene goes on to refresh and pick up the
            // next event; boxes shown mid-event just unsubscribe.
            if (_userModel.isCloseCutsceneFinished)
            {
               this.UpdateBtnStatus();
                this.UpdateMapCar();

                this.CheckNextToyCarRacingActivity();
            }
        }
    }

    /// <summary>
    /// 更新按钮显示状态
    /// </summary>
    private void UpdateBtnStatus()
    {
        // The entry may not be on screen, hence the null check.
        if (ToyCarRacingActivityEntry.Instance != null)
        {
            ToyCarRacingActivityEntry.Instance.UpdateView();
        }

        this.UpdateLvBtnDecoStatus();
    }

    /// <summary>
    /// 更新关卡按钮装饰显示
    /// </summary>
    public override void UpdateLvBtnDecoStatus()
    {
        if (ToyCarRacingActivityLvBtnDeco.Instance != null)
        {
            ToyCarRacingActivityLvBtnDeco.Instance.UpdateView();
        }
    }

    /// <summary>
    /// 当进入大地图场景时
    /// </summary>
    public override void OnEnteredMapScene()
    {
        base.OnEnteredMapScene();
        // Leaving a level releases any gold or energy display still held from an award box.
        this.ClearDelayInfos();

        this._needShowLevelRewardUI = false;

        this.UpdateBtnStatus();
        this.UpdateMapCar();
    }

    /// <summary>
    /// 当AB包下载完成
    /// </summary>
    override protected void OnABDownloadComplete()
    {
        base.OnABDownloadComplete();

        // Resources just became ready, so the entry and map car can be built now.
        this.UpdateBtnStatus();
        this.UpdateMapCar();
    }

    /// <summary>
    /// 更新地图赛车显示
    /// </summary>
    private void UpdateMapCar()
    {
        // Does nothing until resources are ready. Before the closing cutscene has started, it
        // creates the map car once and sets its visibility. Once isCloseCutsceneFinished is set,
        // it destroys the car.
        if (this.IsResReady)
        {
            if (!_userModel.isCloseCutsceneFinished)
            {
                if (HopEnvController.Current != null && MapManager.Current != null)
                {
                    HopEnvStatus status = HopEnvController.Current.Status;
                    // Only built when no controller exists, so repeat calls keep the same car.
                    if (ToyCarRacingActivityMapController.Instance == null)
                    {
                        GameObject mapCarPrefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(MAP_CAR_PREFAB);
                        if (mapCarPrefab != null)
                        {
                            GameObject.Instantiate(mapCarPrefab);
                        }

                        // Read again after instantiation; the car animation starts only if an
                        // instance is now set, and its flag is true while the opening cutscene is
                        // still unfinished.
                        if (ToyCarRacingActivityMapController.Instance != null)
                        {
                            ToyCarRacingActivityMapController.Instance.StartCarsAnim(!_userModel.isOpenCutsceneFinished);
                        }
                    }

                    if (ToyCarRacingActivityMapController.Instance != null)
                    {
                        // Hidden in Visit status; otherwise shown only once the opening cutscene
                        // has been triggered.
                        if (status == HopEnvStatus.Visit)
                        {
                            ToyCarRacingActivityMapController.Instance.gameObject.SetActive(false);
                        }
                        else
                        {
                            ToyCarRacingActivityMapController.Instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
                        }
                    }
                }
            }
            else if (_userModel.isCloseCutsceneFinished)
            {
                if (ToyCarRacingActivityMapController.Instance != null)
                {
                    // Destroys the car as soon as the closing cutscene has been started.
                    GameObject.DestroyImmediate(ToyCarRacingActivityMapController.Instance.gameObject, true);
                }
            }
        }
    }

    /// <summary>
    /// 检查大地图场景自动显示
    /// </summary>
    public override bool CheckMapSceneAutoShow(MapType mapType)
    {
        // Returns true when this activity took the map auto-show slot. Checks run in order:
        // opening cutscene, then the award panel, then the closing cutscene.
        if (mapType == MapType.House || mapType == MapType.Island)
        {
            if (this.IsResReady)
            {
                if (!_userModel.isOpenCutsceneFinished && !_isPlayingCutScene)
                {
                    // An event with no time left never plays its opening cutscene.
                    if (_userModel.timeLeft > 0)
                    {
                        // The triggered flag is set before UpdateMapCar so the car becomes visible
                        // while the cutscene plays.
                        _isPlayingCutScene = true;
                        _userModel.isOpenCutsceneTriggered = true;
                        this.UpdateMapCar();

                        // Subscribed before Play; OnCutsceneFinished unsubscribes when an opening
                        // or closing cutscene ends.
                        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                        if (mapType == MapType.House)
                        {
                            CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, ToyCarRacingActivityController._CUTSCENE_OPEN_HOUSE), CutsceneStartType.Event);
                        }
                        else
                        {
                            CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, ToyCarRacingActivityController._CUTSCENE_OPEN_ISLAND), CutsceneStartType.Event);
                        }
                        this.CheckUnlockCharacters();
                        Tracker.Instance.TrackOpenToyCar(_userModel.playerGroupId, this.GetConfig().Id.ToString());
                        return true;
                    }
                }
                else if (_flyPillowComplete && this.GetActivityStatus() == ActivityStatus.Started && _userModel.isOpenCutsceneFinished)
                {
                    bool hasCanGetAwards = false;
                    // Tiers 0 to 2 are the personal awards; Got marks a tier that was reached but
                    // not yet paid.
                    for (int i = 0; i < 3; ++i)
                    {
                        if (_userModel.awardsGotLog[i] == ToyCarRacingActivityUserModel.GotLogStatus.Got)
                        {
                            hasCanGetAwards = true;
                            break;
                        }
                    }

                    if (hasCanGetAwards)
                    {
                        PopupPanelManager.Current.ShowToyCarRacingActivityMainUI();
                        Tracker.Instance.TrackToyCarMainPanel("0", this.GetConfig().Id.ToString(), _userModel.timeLeft.ToString(), _userModel.score.ToString());
                        return true;
                    }
                }

                // Also reached when the award panel branch found nothing to collect.
                if(_userModel.isClosed && _userModel.isOpenCutsceneFinished)
                {
                    if (!_isPlayingCutScene && !_userModel.isCloseCutsceneFinished)
                    {
                        _isPlayingCutScene = true;
                        // Set before the cutscene plays, so it cannot start again; meanwhile
                        // _isPlayingCutScene keeps incoming data parked.
                        _userModel.isCloseCutsceneFinished = true;

                        // 队伍奖励
                        if (_userModel.awardsGotLog[3] == ToyCarRacingActivityUserModel.GotLogStatus.Got)
                        {
                            // Credited as box 4 so the display change is held, and marked
                            // GotFinished so OnCutsceneFinished shows the box afterwards.
                            this.AddAwardsToUser(4, ToyCarActivityConfig.Current.GetTeamAwards());
                            _userModel.awardsGotLog[3] = ToyCarRacingActivityUserModel.GotLogStatus.GotFinished;
                            Tracker.Instance.TrackToyCarGotTeamRewards(this.GetConfig().Id.ToString(), _userModel.playerGroupId);
                        }

                        // The closing flow no longer needs map-car visibility to follow HopEnv
                        // status.
                        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);

                        // 播放结束活动的cs
                        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                        if (mapType == MapType.House)
                        {
                            CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _userModel.awardsGotLog[3] == ToyCarRacingActivityUserModel.GotLogStatus.NoGot ? ToyCarRacingActivityController._CUTSCENE_LOSE_CLOSE_HOUSE : ToyCarRacingActivityController._CUTSCENE_WIN_CLOSE_HOUSE), CutsceneStartType.Event);
                        }
                        else
                        {
                            CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _userModel.awardsGotLog[3] == ToyCarRacingActivityUserModel.GotLogStatus.NoGot ? ToyCarRacingActivityController._CUTSCENE_LOSE_CLOSE_ISLAND : ToyCarRacingActivityController._CUTSCENE_WIN_CLOSE_ISLAND), CutsceneStartType.Event);
                        }
                        
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 当Cutscene结束时
    /// </summary>
    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
    {
        // The opening cutscene is matched by name, since this handler sees every finished
        // cutscene.
        if (cutscene.name == ToyCarRacingActivityController._CUTSCENE_OPEN_HOUSE || cutscene.name == ToyCarRacingActivityController._CUTSCENE_OPEN_ISLAND)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

            // Flags change before the refresh so the entry shows and the car state updates.
            _userModel.isOpenCutsceneFinished = true;

            _isPlayingCutScene = false;
            this.UpdateBtnStatus();
            this.UpdateMapCar();

            // The intro screen is skipped if the event closed during the cutscene.
            if (this.GetActivityStatus() != ActivityStatus.Closed)
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI(true);
                Tracker.Instance.TrackToyCarPanel("0", "0", this.GetConfig().Id.ToString());
            }

            // Tells the activity manager the opening cutscene is done.
            EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", this.GetActivityType());
        }
        else if (cutscene.name == ToyCarRacingActivityController._CUTSCENE_WIN_CLOSE_HOUSE || cutscene.name == ToyCarRacingActivityController._CUTSCENE_WIN_CLOSE_ISLAND ||
                 cutscene.name == ToyCarRacingActivityController._CUTSCENE_LOSE_CLOSE_HOUSE || cutscene.name == ToyCarRacingActivityController._CUTSCENE_LOSE_CLOSE_ISLAND)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

            _isPlayingCutScene = false;

            // 显示队伍奖励
            if (_userModel.awardsGotLog[3] == ToyCarRacingActivityUserModel.GotLogStatus.GotFinished)
            {
                // Shows the team box on the Effect holder; when it closes, OnOpenGiftViewClosed
                // refreshes and applies the next event, because the closing flag is set.
                this.ShowOpenGiftView(4, ToyCarActivityConfig.Current.GetTeamAwards(), Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect));
            }
            else
            {
                // No gift view will close, so its closing steps run here.
                this.UpdateBtnStatus();
                this.UpdateMapCar();
                this.CheckNextToyCarRacingActivity();
            }
        }
    }

    /// <summary>
    /// 检查发放奖励
    /// </summary>
    /// <param name="index">-1:结束检察每个档位个人奖 3：结束检察队伍奖</param>
    /// <returns>true 展示开奖界面  false 不展示开奖界面</returns>
    public bool CheckSendAwards(int index, Transform giftBoxStartContainer = null)
    {
        // Boxes start on the Effect holder unless a container is given.
        if (giftBoxStartContainer == null)
        {
            giftBoxStartContainer = Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect);
        }

        // -1 merges every reached personal tier into one list and pays it without a box. With tier
        // 0 {Diamond 10} and tier 1 {Diamond 20, Energy 5}, the result is {Diamond 30, Energy 5}.
        if (index == -1)
        {
            List<int> indexList = new List<int>();
            int lastAwardIndex = 0;
            List<SystemAwardItem> awards = new List<SystemAwardItem>();
            for (int i = 0; i < 3; ++i)
            {
                if (_userModel.awardsGotLog[i] == ToyCarRacingActivityUserModel.GotLogStatus.Got)
                {
                    foreach (SystemAwardItem item in _userModel.personalAwardConfs[i].awards)
                    {
                        bool hasThisItem = false;
                        foreach (SystemAwardItem mergedItem in awards)
                        {
                            if (mergedItem.type == item.type && mergedItem.subType == item.subType)
                            {
                                mergedItem.num += item.num;
                                hasThisItem = true;
                            }
                        }

                        if (!hasThisItem)
                        {
                            // New items are added, so summing into num leaves the tier config
                            // untouched.
                            awards.Add(new SystemAwardItem(item.type, item.subType, item.num));
                        }
                    }

                    lastAwardIndex = i;
                    indexList.Add(i);
                }
            }

            if (awards.Count > 0)
            {
                this.SendAwards(0, awards, giftBoxStartContainer);

                // Tiers are marked paid only after the payout call.
                foreach (int i in indexList)
                {
                    _userModel.awardsGotLog[i] = ToyCarRacingActivityUserModel.GotLogStatus.GotFinished;
                    Tracker.Instance.TrackToyCarGotAwarding((i + 1).ToString(), "1", GetConfig().Id.ToString(), _userModel.playerGroupId);
                }

                return true;
            }
        }
        else if (index == 3)
        {
            // Index 3 is the team award, shown as box 4.
            if (_userModel.awardsGotLog[3] == ToyCarRacingActivityUserModel.GotLogStatus.Got)
            {
                this.SendAwards(index + 1, ToyCarActivityConfig.Current.GetTeamAwards(), giftBoxStartContainer);
                _userModel.awardsGotLog[3] = ToyCarRacingActivityUserModel.GotLogStatus.GotFinished;
                Tracker.Instance.TrackToyCarGotTeamRewards(this.GetConfig().Id.ToString(), _userModel.playerGroupId);

                return true;
            }
        }
        else
        {
            // Indices 0 to 2 need Got and a score at the tier threshold. With index 1, score 120
            // and threshold 100, box 2 is shown.
            if (_userModel.awardsGotLog[index] == ToyCarRacingActivityUserModel.GotLogStatus.Got && _userModel.score >= this._userModel.personalAwardConfs[index].score)
            {
                this.SendAwards(index + 1, _userModel.personalAwardConfs[index].awards, giftBoxStartContainer);
                _userModel.awardsGotLog[index] = ToyCarRacingActivityUserModel.GotLogStatus.GotFinished;
                Tracker.Instance.TrackToyCarGotAwarding((index + 1).ToString(), "0", GetConfig().Id.ToString(), _userModel.playerGroupId);

                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// 不阻塞检测自动显示
    /// </summary>
    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        if (mapType == MapType.House || mapType == MapType.Island)
        {
            if (this.GetActivityStatus() == ActivityStatus.Started)
            {
                // Flies one pillow batch for the score the last level added.
                if (_scoreLastLevel > 0)
                {
                    // 飞红色枕头
                    ToyCarRacingActivityEntry.Instance.FlyPillow(_scoreLastLevel, this.OnFlyPillowComplete);
                }
            }
        }
    }

    /// <summary>
    /// 当飞红色枕头结束
    /// </summary>
    private void OnFlyPillowComplete()
    {
        _flyPillowComplete = true;
    }

    /// <summary>
    /// 当关卡开始时
    /// </summary>
    public override void OnLevelStart()
    {
        // Each level starts with no pending pillow score and no pillow block.
        this._scoreLastLevel = 0;
        _flyPillowComplete = true;
    }

    /// <summary>
    /// 当关卡过关时
    /// </summary>
    public override void OnLevelWin()
    {
        if (this.GetIsShowAwardsInLevel())
        {
            this._needShowLevelRewardUI = true;

            // Stores the full count, so a later OnLevelComplete adds only what rose after the win.
            this._scoreLastLevel = LevelController.Current.levelLog.redElementCountForCarEvent;
            this.AddScoreAfterLevel(this._scoreLastLevel);
        }
    }

    /// <summary>
    /// 当关卡完成时
    /// </summary>
    public override void OnLevelComplete()
    {
        if (this.GetIsShowAwardsInLevel())
        {
            this._needShowLevelRewardUI = true;

            // With 5 elements stored at win and 8 at complete, deltaScore is 3 and _scoreLastLevel
            // becomes 8.
            int deltaScore = LevelController.Current.levelLog.redElementCountForCarEvent - _scoreLastLevel;
            this._scoreLastLevel += deltaScore;
            this.AddScoreAfterLevel(deltaScore);
        }
    }

    /// <summary>
    /// 关卡结束后，加分
    /// </summary>
    private void AddScoreAfterLevel(int score)
    {
        // Zero or negative scores change nothing. A positive score blocks the award auto-show
        // until the pillow flight ends.
        if (score > 0)
        {
            _flyPillowComplete = false;

            this._userModel.score += score;

            // 检查是否有需要通知获取的奖励
            this._userModel.UpdatePersonalAwardsLog();

            Tracker.Instance.TrackToyCarGotRedPillow(score.ToString(), _userModel.score.ToString(), this.GetConfig().Id.ToString());
        }
    }

    /// <summary>
    /// 当准备退出游戏
    /// </summary>
    public override void OnPrepareQuitGame()
    {
        // If the event closed but its closing cutscene never started, isClosed is cleared so a
        // later Close passes its guard again. Otherwise any personal and team awards still marked
        // Got are credited before quitting.
        if (_userModel.isClosed)
        {
            if (!_userModel.isCloseCutsceneFinished)
            {
                _userModel.isClosed = false;
            }
            else
            {
                this.CheckSendAwards(-1); 
                this.CheckSendAwards(3); // 队伍奖励
            }
        }
    }

    /// <summary>
    /// 当关闭活动时
    /// </summary>
    public override void Close(bool byServer)
    {
        // The guard makes a second Close do nothing. The NPC refresh and team award log update run
        // only on Close, not on Kill.
        if (!this._userModel.isClosed)
        {
            base.Close(byServer);

            _userModel.RefreshNPCs();
            _userModel.UpdateTeamAwardLog();

            this.OnClosed();
        }
    }

    /// <summary>
    /// Shares Close's guard and cleanup but skips the NPC refresh and the team award log.
    /// </summary>
    public override void Kill()
    {
        if (!this._userModel.isClosed)
        {
            base.Kill();

            this.OnClosed();
        }
    }

    /// <summary>
    /// Drops the period listener and clears _isInited so Init registers again. The entry and map
    /// car then refresh for the closed state.
    /// </summary>
    private void OnClosed()
    {
        EventManager.UnregisterEvent(EVT_PERIOD_CHANGED, UpdateBtnStatus);

        _isInited = false;
        this.UpdateBtnStatus();
        this.UpdateMapCar();
    }
}
