/*
 * Runs a daily duck-hunting event in which ducks from qualifying level wins and from taps on map
 * ducks are first added to ducksCache and then moved into ducksCount by
 * UpdateDucksCountAndCheckSendAwards, which grants unlimited energy for every REWARD_DUCK_COUNT
 * ducks. A daily cap of MAX_DUCK_COUNT_ONE_DAY is counted in ducksCountOneDay and reset in Refresh
 * when the local day changes. CheckMapSceneAutoShow plays the opening and closing cutscenes, and
 * OnCutsceneFinished records their completion and unregisters itself. Config and user data that
 * arrive before the current event has fully closed are held in the _next fields and applied by
 * CheckNextFindDucksActivity after the closing cutscene. Each energy award also adds a delay info
 * to the energy view, and the map energy popup reports these until a level is entered.
 */
using UnityEngine;
using System.Collections.Generic;
using MTUnity.Utils;
using MTUnity;
using CinemaDirector;

public class FindDucksActivityController : ActivityController
{
    public FindDucksActivityController()
    {

    }

    /// <summary>
    /// Number of ducks per energy award; the map entry also uses it as its progress bar maximum.
    /// </summary>
    public const int REWARD_DUCK_COUNT = 5;
    /// <summary>
    /// Shared static instance. CheckMapSceneAutoShow rewrites num to ENEGY_TIME times the pending
    /// award count (2 pending gives 7200), so UpdateDucksCountAndCheckSendAwards grants each award
    /// as a new item of one ENEGY_TIME.
    /// </summary>
    public static SystemAwardItem ENEGY_AWARD_ITEM = new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME);
    /// <summary>
    /// Unlimited-energy amount for one award, used both for the granted item and for the delay info
    /// shown on the energy view.
    /// </summary>
    public const int ENEGY_TIME = 3600;
    /// <summary>
    /// Daily cap checked by OnLevelWin, FoundADuckInMap and UpdateMapDucks; Refresh sets the
    /// counter back to zero on a new local day.
    /// </summary>
    public const int MAX_DUCK_COUNT_ONE_DAY = 120;
    public const string MAP_DUCKS_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDucksManager.prefab";
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucks.prefab";
    public const string MAP_ENERGY_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucksMapEnergyUI.prefab";
    public const string MAP_DUCK_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuck.prefab";
    public const string MAP_ENTRY_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapEntryIcon.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuckLevelIcon.png";
    public const string LV_REWARD_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/LvRewarDuckInfo.prefab";
    /// <summary>
    /// Formatted with one of the names below, which OnCutsceneFinished also compares with
    /// cutscene.name, so each name must match its prefab's name.
    /// </summary>
    public const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/Cutscenes/{0}.prefab";

    private const string _CUTSCENE_OPEN_HOUSE = "E_DailyEvent_FoundDucks_Start";
    private const string _CUTSCENE_OPEN_ISLAND = "E_DailyEvent_FoundDucks_Start_Island";
    private const string _CUTSCENE_CLOSE_HOUSE = "E_DailyEvent_FoundDucks_End";
    private const string _CUTSCENE_CLOSE_ISLAND = "E_DailyEvent_FoundDucks_End_Island";

    /// <summary>
    /// True from a cutscene's Play call until its finish event; it stops a second cutscene from
    /// starting and defers incoming config and user data.
    /// </summary>
    private bool _isPlayingCutScene = false;
    /// <summary>
    /// Set by a qualifying level win and cleared on level start and on entering the map.
    /// </summary>
    private bool _needShowLevelRewardUI = false;

    private bool _isInited = false;

    /// <summary>
    /// Data for the next event, held until the closing cutscene of the current one has finished.
    /// </summary>
    private MTJSONObject _nextActivityConfig = null;
    private MTJSONObject _nextActivityUserData = null;
    private long _nextActivityServerTime = 0;

    /// <summary>
    /// One entry per energy award since the last ClearDelayInfos; the count sets both the map popup
    /// and ENEGY_AWARD_ITEM.num.
    /// </summary>
    private List<PropertyViewDelayInfo<EnergyStruct>> _delayInfoEnergys = new List<PropertyViewDelayInfo<EnergyStruct>>();

    private FindDucksActivityUserModel _userModel = new FindDucksActivityUserModel();

    public int GetDelayInfoEnergyCount()
    {
        return _delayInfoEnergys.Count;
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    public override string GetActivityName()
    {
        return "找鸭子活动";
    }

    public override string[] GetABNames()
    {
        return new string[] { "dailyeventfindingducks.ab" };
    }

    public override void Init()
    {
        // Guards against registering the handlers twice; Close and Kill clear the flag so a later
        // Init registers them again.
        if (!_isInited)
        {
            EventManager.RegisterEvent<Vector3>("FindDucksActivityMapDucksManager.FoundADuckInMapEvent", FoundADuckInMap);
            EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            _isInited = true;
        }
    }

    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // Re-evaluates duck visibility whenever the map environment changes, for example hiding
        // all ducks in Visit mode.
        UpdateMapDucks();
    }

    public override bool GetIsShowAwardsInLevel()
    {
        return _needShowLevelRewardUI && IsResReady;
    }

    public override bool GetIsCanShowMapEntry()
    {
        ActivityStatus status = GetActivityStatus();
        return (status == ActivityStatus.Started || status == ActivityStatus.TimeUp) && _userModel.isOpenCutsceneFinished && IsResReady;
    }

    public override bool GetIsCanShowLvBtnDeco()
    {
        ActivityStatus status = GetActivityStatus();
        return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady;
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override void SetConfigData(MTJSONObject data)
    {
        ActivityStatus status = GetActivityStatus();
        // Applies data at once only while the event is Opened, or when it has ended with its
        // closing cutscene played and none running; in every other state the data wait for
        // CheckNextFindDucksActivity.
        if ((status == ActivityStatus.None && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene)
            || status == ActivityStatus.Opened)
        {
            base.SetConfigData(data);
        }
        else
        {
            _nextActivityConfig = data;
        }
    }

    public override void SetUserModelData(MTJSONObject data, long serverTime)
    {
        ActivityStatus status = GetActivityStatus();
        if ((status == ActivityStatus.None && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene)
            || status == ActivityStatus.Opened)
        {
            base.SetUserModelData(data, serverTime);
            if (!_userModel.isClosed)
            {
                UpdateBtnStatus();
            }
        }
        else
        {
            _nextActivityUserData = data;
            _nextActivityServerTime = serverTime;
        }
    }

    private void CheckNextFindDucksActivity()
    {
        if (_nextActivityConfig != null)
        {
            // Saves the current config model before it is overwritten.
            Singleton<ActivityManager>.Instance.GetActivityConfigDataModel().Serialize();
            // By the time this is called, _isPlayingCutScene has already been cleared and
            // isCloseCutsceneFinished set, so an ended event passes the check in SetConfigData
            // instead of stashing the data again.
            SetConfigData(_nextActivityConfig);
            _nextActivityConfig = null;

            Singleton<ActivityManager>.Instance.GetActivityUserModel().SerializeToJson(UserDataSerializeType.Local);
            // The user model is reset before the stashed data are applied, so counts from the
            // previous event do not carry over.
            GetUserModel().Reset();
            SetUserModelData(_nextActivityUserData, _nextActivityServerTime);
            _nextActivityUserData = null;
            _nextActivityServerTime = 0;
        }
    }

    public void ClearDelayInfos()
    {
        if (UserInfo.Current != null && _delayInfoEnergys.Count > 0)
        {
            foreach (var delayInfo in _delayInfoEnergys)
            {
                // Each stored delay info is removed from the energy view before the list is
                // emptied.
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(delayInfo);
            }
            _delayInfoEnergys.Clear();
        }
    }

    private void UpdateBtnStatus()
    {
        if (FindDucksActivityEntry.Instance != null)
        {
            FindDucksActivityEntry.Instance.UpdateView();
        }

        UpdateLvBtnDecoStatus();
    }

    public override void UpdateLvBtnDecoStatus()
    {
        if (FindDucksActivityLvBtnDeco.Instance != null)
        {
            FindDucksActivityLvBtnDeco.Instance.UpdateView();
        }
    }

    public override void OnEnteredMapScene()
    {
        base.OnEnteredMapScene();
        _needShowLevelRewardUI = false;
        UpdateBtnStatus();
        UpdateMapDucks();
        // Requests a single +1 animation on the entry even when several ducks are cached.
        if (_userModel.ducksCache > 0)
        {
            FindDucksActivityEntry.Instance.AddOneDuck(true);
        }

        // Moves the cached ducks into ducksCount and grants any awards that are due.
        UpdateDucksCountAndCheckSendAwards();
    }

    protected override void OnABDownloadComplete()
    {
        base.OnABDownloadComplete();
        UpdateBtnStatus();
        UpdateMapDucks();
    }

    private void UpdateMapDucks()
    {
        if (GetActivityStatus() == ActivityStatus.Started)
        {
            if (HopEnvController.Current != null)
            {
                HopEnvStatus envStatus = HopEnvController.Current.Status;
                // Creates the map ducks manager from its prefab on first use once the bundle is
                // ready; the next check also covers a failed load.
                if (FindDucksActivityMapDucksManager.instance == null && IsResReady)
                {
                    GameObject prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(MAP_DUCKS_PREFAB);
                    if (prefab != null)
                    {
                        GameObject.Instantiate(prefab);
                    }
                }

                if (FindDucksActivityMapDucksManager.instance != null)
                {
                    if (envStatus == HopEnvStatus.Visit)
                    {
                        FindDucksActivityMapDucksManager.instance.HideDucks(true);
                    }
                    else if (_userModel.isOpenCutsceneTriggered && _userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY)
                    {
                        FindDucksActivityMapDucksManager.instance.ShowDucks();
                    }
                    else
                    {
                        // The argument is true only while the opening cutscene is still
                        // untriggered.
                        FindDucksActivityMapDucksManager.instance.HideDucks(!_userModel.isOpenCutsceneTriggered);
                    }
                }
            }
        }
        else if (GetActivityStatus() == ActivityStatus.None && FindDucksActivityMapDucksManager.instance != null)
        {
            FindDucksActivityMapDucksManager.instance.HideDucks(true);
            FindDucksActivityMapDucksManager.instance.Reset();
        }
    }

    public void UpdateDucksCountAndCheckSendAwards()
    {
        // The loop count is taken up front because ducksCache is decremented inside the loop.
        int cache = _userModel.ducksCache;
        for (int i = 0; i < cache; ++i)
        {
            _userModel.ducksCount++;
            _userModel.ducksCache--;

            // Integer division awards at each multiple: with ducksCount 4, awardReceivedCount 0
            // and a cache of 2, the first step reaches 5, 5/5 = 1 > 0 and an award is granted, and
            // the second reaches 6, 6/5 = 1, so no second award is granted.
            if (_userModel.ducksCount / REWARD_DUCK_COUNT > _userModel.awardReceivedCount)
            {
                // Each award adds one delay info and one new item of ENEGY_TIME; the count of
                // delay infos later drives the map energy popup.
                _delayInfoEnergys.Add(UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, ENEGY_TIME), true));
                GameManager.Instance.User.GetAward(new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME), TrackGotSource.FindDucksActivity);
                Tracker.Instance.TrackGetDuckRewards(GetConfig().Id.ToString());
                _userModel.awardReceivedCount++;
            }
        }
    }

    public override void OnEnteredLevelScene()
    {
        UpdateDucksCountAndCheckSendAwards();
        // Pending ducks are settled before the delay infos are cleared, so any award from ducks
        // not yet added is still removed from the energy view.
        ClearDelayInfos();
    }

    public override bool Refresh(float delta)
    {
        if (base.Refresh(delta))
        {
            // Runs only when the base refresh succeeds and the map ducks exist, resetting the
            // daily count and alert when lastPutDucksTime falls on an earlier local day.
            if (FindDucksActivityMapDucksManager.instance != null && TimeManager.IsCrossDayLocal(_userModel.lastPutDucksTime, false))
            {
                //Reset ducks
                _userModel.lastPutDucksTime = MTUnity.Utils.TimeUtil.GetUTCTimestamp(true);
                _userModel.ducksCountOneDay = 0;
                _userModel.hasAlertedMaxDuckCount = false;

                FindDucksActivityMapDucksManager.instance.HideDucks(false);
                FindDucksActivityMapDucksManager.instance.Refresh();
                FindDucksActivityMapDucksManager.instance.ShowDucks();
            }
            return true;
        }
        return false;
    }

    private void ShowMaxDuckCountAlert()
    {
        AlertInfo info = new AlertInfo();
        info.content = LangConfig.Current.GetLangByKey("DailyEvent_Ducks_tippop");
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_BeachActivityClose, info, AlertType.OK);
        _userModel.hasAlertedMaxDuckCount = true;
    }

    public override bool CheckMapSceneAutoShow(MapType mapType)
    {
        // Returns true only when a cutscene or popup was started. The checks run in order: the
        // opening cutscene first, otherwise the energy popup, then the cap alert, which does not
        // return, and finally the closing cutscene.
        if (!IsResReady)
        {
            return false;
        }

        if (mapType == MapType.House || mapType == MapType.Island)
        {
            if (!_userModel.isOpenCutsceneFinished && !_isPlayingCutScene && _userModel.timeLeft > 0)
            {
                _isPlayingCutScene = true;
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                if (GameManager.Instance.User.CurrentMap == MapType.House)
                {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_OPEN_HOUSE), CutsceneStartType.Event);
                }
                else
                {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_OPEN_ISLAND), CutsceneStartType.Event);
                }

                _userModel.isOpenCutsceneTriggered = true;
                CheckUnlockCharacters();
                Tracker.Instance.TrackOpenDuck(GetConfig().Id.ToString());
                return true;
            }
            else if (_delayInfoEnergys.Count > 0 && FindDucksActivityEntry.Instance != null && !FindDucksActivityEntry.Instance.isPlayingAnim)
            {
                // The shared item's num becomes the total for all pending awards, for example 2
                // awards give 7200.
                ENEGY_AWARD_ITEM.num = ENEGY_TIME * _delayInfoEnergys.Count;
                PopupPanelManager.Current.ShowFindDucksActivityMapEnegyUI();
                return true;
            }

            // The cap alert appears only once per day, and only after all cached ducks and energy
            // popups have been handled.
            if (_userModel.ducksCountOneDay >= MAX_DUCK_COUNT_ONE_DAY && !_userModel.hasAlertedMaxDuckCount
                        && _userModel.ducksCache == 0 && _delayInfoEnergys.Count == 0)
            {
                ShowMaxDuckCountAlert();
            }

            if (_userModel.isClosed && _userModel.isOpenCutsceneFinished && !_isPlayingCutScene && !_userModel.isCloseCutsceneFinished)
            {
                if (FindDucksActivityMapDucksManager.instance != null)
                {
                    GameObject.Destroy(FindDucksActivityMapDucksManager.instance.gameObject);
                }

                _isPlayingCutScene = true;
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                // Marked as finished as soon as it starts, so later map checks do not play it
                // again.
                _userModel.isCloseCutsceneFinished = true;
                if (GameManager.Instance.User.CurrentMap == MapType.House)
                {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_HOUSE), CutsceneStartType.Event);
                }
                else
                {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_ISLAND), CutsceneStartType.Event);
                }
                return true;
            }
        }


        return false;
    }

    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
    {
        // The handler is shared by both cutscene pairs and tells them apart by name; the event is
        // unregistered only when one of the four names matches.
        if (cutscene.name == _CUTSCENE_OPEN_HOUSE || cutscene.name == _CUTSCENE_OPEN_ISLAND)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isOpenCutsceneFinished = true;
            _isPlayingCutScene = false;
            UpdateBtnStatus();
            UpdateMapDucks();
            // The main UI opens after the opening cutscene only if the event has not ended while
            // it was playing.
            if (GetActivityStatus() != ActivityStatus.None)
            {
                PopupPanelManager.Current.ShowFindDucksActivityMainUI(true);
            }
            EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
        }
        else if (cutscene.name == _CUTSCENE_CLOSE_HOUSE || cutscene.name == _CUTSCENE_CLOSE_ISLAND)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _isPlayingCutScene = false;
            UpdateBtnStatus();
            // Applies any config and user data for the next event that arrived while this one was
            // closing.
            CheckNextFindDucksActivity();
        }

    }

    public override void OnLevelStart()
    {
        // Records that a main or bonus level was started during the running event.
        if (GetActivityStatusInLevel() == ActivityStatus.Started && _userModel.isOpenCutsceneFinished
            && GameManager.Instance.CurrLevelStatus != null && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            _userModel.isOncePlayedLevel = true;
        }
        _needShowLevelRewardUI = false;
    }

    public override void OnLevelWin()
    {
        if (GetActivityStatusInLevel() == ActivityStatus.Started && _userModel.isOpenCutsceneFinished
            && GameManager.Instance.CurrLevelStatus != null && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel()
            && _userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY
            && Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.DailyEvent_Ducks))
        {
            _needShowLevelRewardUI = true;
            // A qualifying win adds one duck to the cache and to the daily count; map taps report
            // a different second argument to the tracker.
            _userModel.ducksCache++;
            _userModel.ducksCountOneDay++;
            Tracker.Instance.TrackGetDuck("1", "0", GetConfig().Id.ToString());
        }
    }

    private void FoundADuckInMap(Vector3 ScreenPos)
    {
        // Taps after the daily cap are ignored.
        if (_userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY)
        {
            _userModel.ducksCache++;
            Tracker.Instance.TrackGetDuck("1", "1", GetConfig().Id.ToString());
            FindDucksActivityMapDuckFly mdFly = FindDucksActivityMapDuckFly.Create();
            // The duck is moved into ducksCount only when its fly animation completes, through
            // OnMapDuckFlyComplete.
            mdFly.Play(ScreenPos, OnMapDuckFlyComplete);
            _userModel.ducksCountOneDay++;

            if (_userModel.ducksCountOneDay >= MAX_DUCK_COUNT_ONE_DAY)
            {
                // Reaching the cap re-runs UpdateMapDucks, which no longer takes the ShowDucks
                // branch.
                UpdateMapDucks();
            }
        }
    }

    private void OnMapDuckFlyComplete()
    {
        UpdateDucksCountAndCheckSendAwards();
        FindDucksActivityEntry.Instance.AddOneDuck(false);
    }


    public override void OnPrepareQuitGame()
    {
        UpdateDucksCountAndCheckSendAwards();
        // If the closing cutscene has not played, isClosed is cleared, so the isClosed guard in
        // Close and Kill no longer blocks them.
        if (_userModel.isClosed && !_userModel.isCloseCutsceneFinished) _userModel.isClosed = false;
    }

    public override void Close(bool byServer)
    {
        // Close also settles pending ducks into awards, while Kill does not.
        if (!_userModel.isClosed) 
        {
            base.Close(byServer);
            EventManager.UnregisterEvent<Vector3>("FindDucksActivityMapDucksManager.FoundADuckInMapEvent", FoundADuckInMap);
            EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            _isInited = false;
            UpdateDucksCountAndCheckSendAwards();
            UpdateBtnStatus();
            UpdateMapDucks();
        }
    }

    public override void Kill()
    {
        if (!_userModel.isClosed) 
        {
            base.Kill();
            EventManager.UnregisterEvent<Vector3>("FindDucksActivityMapDucksManager.FoundADuckInMapEvent", FoundADuckInMap);
            EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            _isInited = false;
            UpdateBtnStatus();
            UpdateMapDucks();
        }
    }
}
