/*
 * Keeps one controller per activity type, builds those controllers from the stored activity
 * configs plus the user's saved progress, and passes game lifecycle events on to each one.
 * OnGameInited loads both data models and builds controllers through UpdateActivitiesInfo.
 * RequestActivityList asks the server for the valid activity IDs, and OnResponseActivityList
 * closes controllers the server no longer lists and requests details for IDs missing from the
 * stored configs. Timed refreshes begin only after the first map entry. Execute runs the map auto
 * pop-ups, and most state changes end in SerializeToJson, which writes both data models back.
 */
using UnityEngine;
using System.Collections.Generic;
using MTUnity;
using MTUnity.Utils;

/// <summary>
/// Through IOrderAction, CurrOrderActionType tags this manager as Activity, and Execute returns
/// true when a controller's pop-up has taken over.
/// </summary>
public class ActivityManager : MTUnity.Singleton<ActivityManager>, IOrderAction {
    /// <summary>
    /// Awake registers the start-cutscene-finish and close events, and both lead to
    /// UpdateActivityLvBtnDecoStatus.
    /// </summary>
    public const string EVT_ACTIVITY_START_CUTSCENE_FINISH = "ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH";
    public const string EVT_ACTIVITY_START = "ActivityManager.EVT_ACTIVITY_START";
    public const string EVT_ACTIVITY_CLOSE = "ActivityManager.EVT_ACTIVITY_CLOSE";

    /// <summary>
    /// Stays false until the first OnEnteredMapScene. It gates the per-frame refresh in Update and
    /// the catch-up refresh on resume.
    /// </summary>
    private bool _canRefresh = false;

    /// <summary>
    /// _pauseTime holds the realtimeSinceStartup value from the moment the app paused, and it is
    /// set back to 0 after the resume refresh.
    /// </summary>
    private bool _isPaused = false;
    private float _pauseTime = 0f;

    /// <summary>
    /// _confDataModel.Data.list holds one JSON object per activity config, read by its
    /// "activityID", "type", "startAt" and "endAt" keys.
    /// </summary>
    private ActivityConfigDataModel _confDataModel = null;
    /// <summary>
    /// Its Data is a JSON dictionary keyed by the activity ID as a string. It stays null until
    /// OnGameInited, so several methods check it first.
    /// </summary>
    private ActivityUserDataModel _userDataModel = null;
    /// <summary>
    /// UpdateActivitiesInfo rebuilds this list with the IDs it kept, and RequestActivityList sends
    /// it to the server. It is null before the first rebuild.
    /// </summary>
    private MTJSONObject _clientActivityIDs = null;

    /// <summary>
    /// Makes the non-blocking pop-up pass in Execute run once per map entry, because
    /// OnEnteredMapScene clears it.
    /// </summary>
    private bool _isNoBlockAutoShowTriggered = false;

    /// <summary>
    /// Values can be null, because GetController stores null for types with no controller class, so
    /// every loop checks item.Value.
    /// </summary>
    public Dictionary<ActivityType, IActivityController> Controllers { get; private set; }
    /// <summary>
    /// Only the containers are created here. The user data model is bound later in OnGameInited.
    /// </summary>
    public void Awake()
    {
        Controllers = new Dictionary<ActivityType, IActivityController>();
        _confDataModel = new ActivityConfigDataModel();
        _levelStatuses = new Dictionary<LevelGroupType, LevelStatus>();

        // The level-scene hook fires after the loading wallpaper hides, and the server-override
        // event rebuilds controllers from the stored data.
        EventManager.RegisterEvent("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED", OnEnterLevelScene);
        EventManager.RegisterEvent(UserModel.ServerOverriderEvent, OnArchivingChanged);
        EventManager.RegisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, Reset);

        //Add listener for activity state change
        EventManager.RegisterEvent<ActivityType>(EVT_ACTIVITY_START_CUTSCENE_FINISH, OnActivityStartCutsceneFinished);
        EventManager.RegisterEvent<ActivityType>(EVT_ACTIVITY_CLOSE, OnActivityClosed);
        EventManager.RegisterEvent(HopEnvController.BeforeEnterMapAnimEvent, OnReadyToEnterMapScene);
        EventManager.RegisterEvent(HopEnvController.AfterEnterMapAnimEvent, OnEnteredMapScene);

        EventManager.RegisterEvent(GameManager.EVENT_ON_PREPARE_QUIT_GAME, OnPrepareQuitGame);
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Activity;
    }

    /// <summary>
    /// Tells every controller that the map entry animation is about to play.
    /// </summary>
    private void OnReadyToEnterMapScene()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnReadyToEnterMapScene();
        }
    }

    private void OnEnteredMapScene()
    {
        // The activity list is requested only for the House and Island maps. The request runs
        // before controllers get their own entry callback.
        if (GameManager.Instance.User.CurrentMap == MapType.House || GameManager.Instance.User.CurrentMap == MapType.Island) // other scene refresh will cause double refresh.
            RequestActivityList();

        // Each controller handles map entry before timed refreshing is enabled and before the
        // delayed operations run.
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnEnteredMapScene();
        }

        if (!_canRefresh) // only需要在游戏初始化后执行一次
        {
            // If the app is still paused at the first entry, the pause stamp restarts now, so the
            // later resume refresh counts only from this point.
            if (_isPaused) 
                _pauseTime = Time.realtimeSinceStartup;
            _canRefresh = true;
        }
        // The delayed operations run after every controller has handled the entry.
        CheckDelayOperations();

        // Reset on each map entry, together with the non-blocking pop-up flag.
        _animatingEntryGroups = new int[5];
        _isNoBlockAutoShowTriggered = false;
    }

    void CheckDelayOperations()
    {
        // Nothing runs until both data models exist. FoodTruck and Balloon get the raw config and
        // user JSON, and the results are then saved.
        if (_confDataModel == null || _userDataModel == null) return;
        FoodTruckActivityController.DelayOption(_confDataModel.Data, _userDataModel.Data);
        BalloonActivityController.DelayOption(_confDataModel.Data, _userDataModel.Data);
        SerializeToJson();
    }

    /// <summary>
    /// Forwards level-scene entry to each controller, then saves both models.
    /// </summary>
    public void OnEnterLevelScene()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
            item.Value.OnEnteredLevelScene();
        }
        SerializeToJson();
    }

    /// <summary>
    /// After the server overrides the save, controllers react first and the models are saved.
    /// Controllers are then rebuilt from the stored configs with serverTime 0, which skips the
    /// time-window filter in UpdateActivitiesInfo.
    /// </summary>
    void OnArchivingChanged()
    {
        foreach (KeyValuePair<ActivityType, IActivityController> item in Controllers)
        {
            if (item.Value != null)
                item.Value.OnArchivingChanged();
        }
        SerializeToJson();
        UpdateActivitiesInfo(_confDataModel.Data.list, 0);
    }

    /// <summary>
    /// Uses unscaled delta, so activity timers keep running when Time.timeScale changes.
    /// </summary>
    public void Update()
    {
        if (_canRefresh)
            RefreshControllers(Time.unscaledDeltaTime);
    }

    /// <summary>
    /// On resume, controllers catch up with one Refresh that gets the wall time spent paused,
    /// clamped at 0. For example, a pause at 100 s and a resume at 160 s call Refresh(60). Before
    /// the first map entry nothing is refreshed, and the stamp is just cleared.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        _isPaused = pauseStatus;
        if (pauseStatus)
            _pauseTime = Time.realtimeSinceStartup;
        else
        {
            if (_canRefresh)
                RefreshControllers(Mathf.Max(0,Time.realtimeSinceStartup - _pauseTime));
            _pauseTime = 0f;
        }
            
    }
    /// <summary>
    /// Passes the same delta to every non-null controller in dictionary enumeration order.
    /// </summary>
    void RefreshControllers(float deltaTime)
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.Refresh(deltaTime);
        }
    }
        
    /// <summary>
    /// Runs three passes over the ready controllers. A blocking check can stop the loop and return
    /// true. The non-blocking pass calls every ready controller once per map entry and ignores the
    /// results. A final check runs only while no activity entry is animating.
    /// </summary>
    public bool Execute()
    {
        MapType currMap = GameManager.Instance.User.CurrentMap;
        //Auto pop up
        foreach (KeyValuePair<ActivityType, IActivityController> item in Controllers)
        {
            // The first controller whose blocking auto-show succeeds wins, so dictionary order
            // decides priority when several qualify.
            if (item.Value != null && item.Value.IsResReady && item.Value.CheckMapSceneAutoShow(currMap))
                return true;
        }

        if (!_isNoBlockAutoShowTriggered)
        {
            foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers)
            {
                if (item.Value != null && item.Value.IsResReady)
                    item.Value.CheckNoBlockMapSceneAutoShow(currMap);
            }
            // Set even when no controller showed anything, so the non-blocking checks wait for the
            // next map entry.
            _isNoBlockAutoShowTriggered = true;
        }

        //Check if need to show activity entry
        if (!ActivityEntry.hasAnimatingEntry)
        {
            foreach (KeyValuePair<ActivityType, IActivityController> item in Controllers)
            {
                if (item.Value != null && item.Value.IsResReady && item.Value.CheckFinalMapSceneAutoShow(currMap))
                    return true;
            }
        }
        return false;
    }

    public void RequestActivityList()
    {
        // Sends the IDs kept by the last UpdateActivitiesInfo, which may still be null if no
        // rebuild has run.
        GameServerHelper.Instance.GetVaildActivityIDs(_clientActivityIDs);
    }

    /// <summary>
    /// Turns the server's list into a map from type to ID, closes stale controllers, and requests
    /// details only for IDs the stored configs lack. For example, stored configs {3} with server
    /// entries X→3 and Y→7 lead to a request for [7].
    /// </summary>
    public void OnResponseActivityList(List<MTJSONObject> orgActivityIDs)
    {
        Dictionary<ActivityType, int> activityIDs = new Dictionary<ActivityType, int>();
        //Sort acitivities by activityID.
        orgActivityIDs.Sort((a, b) =>
        {
            return a.GetInt("activityID", 0).CompareTo(b.GetInt("activityID", 0));
        });
        foreach (MTJSONObject item in orgActivityIDs)
        {
            // Type strings that are not ActivityType names are skipped before Enum.Parse, which
            // would throw on them.
            if (!System.Enum.IsDefined(typeof(ActivityType), item.GetString("type", string.Empty))) continue;
            ActivityType activityType = (ActivityType)System.Enum.Parse(typeof(ActivityType), item.GetString("type", string.Empty));
            int activityID = item.GetInt("activityID", 0);
            if (activityIDs.ContainsKey(activityType))
                activityIDs[activityType] = activityID;
            else
                activityIDs.Add(activityType, activityID);
        }

        List<int> openedActivityIds = new List<int>();
        MTJSONObject activityArr = null;
        if (_confDataModel != null)
        {
            activityArr = _confDataModel.Data;
            if (activityArr != null)
            {
                foreach(MTJSONObject item in activityArr.list) {
                    int activityID = item.GetInt("activityID", 0);
                    string activityTypeStr = item.GetString("type", string.Empty);
                    if (!System.Enum.IsDefined(typeof(ActivityType), activityTypeStr)) continue;
                    ActivityType activityType = (ActivityType)System.Enum.Parse(typeof(ActivityType), activityTypeStr);
                    // The server has no ID for this type, or has a different one. Only a
                    // controller still running this exact config ID gets closed.
                    if (!activityIDs.ContainsKey(activityType) || activityIDs[activityType] != activityID)
                    {
                        IActivityController controller = GetController(activityType);
                        if (controller != null && controller.GetConfig().Id == activityID && controller.GetActivityStatus() != ActivityStatus.Closed) // client id valid, server id invalid
                        {
                            controller.Close(true);
                        }
                    }

                    // Every stored config of a known type counts as already opened, even when its
                    // controller was just closed, so the server is not asked for it again.
                    openedActivityIds.Add(activityID);
                }
            }
        }
        SerializeToJson();

        MTJSONObject activitiesNeedToRequest = MTJSONObject.CreateList();
        foreach (KeyValuePair<ActivityType, int> item in activityIDs)
        {
            if (!openedActivityIds.Contains(item.Value)) 
                activitiesNeedToRequest.Add(item.Value);
        }

        RequestOpenedActivitiesInfo(activitiesNeedToRequest);
    }

    void RequestOpenedActivitiesInfo(MTJSONObject activityIDs)
    {
        // An empty list sends no request.
        if(activityIDs.list.Count > 0) {
            GameServerHelper.Instance.GetActivityInfo(activityIDs);
        }
    }

    /// <summary>
    /// Rebuilds the controllers and _clientActivityIDs from a list of activity configs. With
    /// serverTime &gt; 0, entries outside start ≤ now &lt; end are dropped. Saved data marked
    /// closed removes the controller. A config whose window has passed is also removed if its saved
    /// startTime is 0. Each kept entry gets its controller created if needed, and then Init, its
    /// config and its saved data, in that order.
    /// </summary>
    public void UpdateActivitiesInfo(List<MTJSONObject> activities, long serverTime = 0)
    {
        _clientActivityIDs = MTJSONObject.CreateList();
        // Without the user data model nothing is rebuilt, and _clientActivityIDs stays an empty
        // list.
        if (_userDataModel != null)
        {
            MTJSONObject activitiesDict = _userDataModel.Data;
            long currTime = TimeUtil.GetUTCTimestamp(true);
            foreach (MTJSONObject item in activities)
            {
                string activityTypeStr = item.GetString("type", string.Empty);
                if (!System.Enum.IsDefined(typeof(ActivityType), activityTypeStr)) continue;
                int activityID = item.GetInt("activityID", 0);
                ActivityType type = (ActivityType)System.Enum.Parse(typeof(ActivityType), activityTypeStr);

                //check if the activity is available
                long startTime = item.GetLong("startAt", 0);
                long endTime = item.GetLong("endAt", 0);
                // The window check applies only to server-supplied data. For example, with startAt
                // 100, endAt 200 and now 200, the entry is skipped because the end is exclusive.
                if (serverTime > 0 && (startTime > currTime || endTime <= currTime))
                {
                    continue;
                }

                // Saved data is keyed by the ID as a string. A null result means no progress
                // exists yet, and the controller then gets null user data.
                MTJSONObject serializedUserModel = activitiesDict == null ? null : activitiesDict.Get(activityID.ToString());
                if (serializedUserModel != null)
                {
                    bool isClosed = serializedUserModel.GetBool("isClosed", false);
                    if (isClosed)
                    {
                        // The controller is removed without Close, and the ID is left out of
                        // _clientActivityIDs.
                        RemoveController(type);
                        continue;
                    }
                    _clientActivityIDs.Add(activityID);

                    // This runs even when serverTime is 0, so a stored config whose time has
                    // passed drops its controller if the activity never started.
                    if (startTime > currTime || endTime <= currTime)
                    {
                        long start = serializedUserModel.GetLong("startTime", 0);
                        if (start == 0){
                            //The activity was canceled by server twice.

                            RemoveController(type); 
                            continue;
                        }
                    }
                }
                else _clientActivityIDs.Add(activityID);


                // autoCreate makes sure a controller exists, or a null entry for types with no
                // class.
                IActivityController currController = GetController(type, true);
                if (currController != null)
                {
                    currController.Init();
                    currController.SetConfigData(item);
                    currController.SetUserModelData(serializedUserModel, serverTime);
                }
            }
        }
        SerializeToJson();
    }

    /// <summary>
    /// Without autoCreate a missing type returns null and leaves the dictionary unchanged. With it,
    /// the switch picks the class, and any other type is stored as null so later lookups skip the
    /// switch.
    /// </summary>
    public IActivityController GetController(ActivityType type, bool autoCreate = false)
    {
        if (!Controllers.ContainsKey(type))
        {
            if (!autoCreate)
                return null;
            switch (type)
            {
                case ActivityType.DailyEvent_FoodTruck_A:
                    Controllers[type] = new FoodTruckActivityController();
                    break;
                case ActivityType.DailyEvent_SaveMoney:
                    Controllers[type] = new SaveMoneyActivityController();
                    break;
                case ActivityType.DailyEvent_Balloon_A:
                    Controllers[type] = new BalloonActivityController();
                    break;
                case ActivityType.DailyEvent_LuckyStreak:
                    Controllers[type] = new LuckyStreakActivityController();
                    break;
                case ActivityType.Summer_Event_A:
                    Controllers[type] = new BeachActivityController();
                    break;
                case ActivityType.DailyEvent_Ducks:
                    Controllers[type] = new FindDucksActivityController();
                    break;
                case ActivityType.feature_promotion_amazon:
                    Controllers[type] = new AmazonFeaturePromotionController();
                    break;
                case ActivityType.Apple_Feature_0801:
                    Controllers[type] = new IOSFeaturePromotionController();
                    break;
                case ActivityType.ToyCarEvent:
                    Controllers[type] = new ToyCarRacingActivityController();
                    break;
                default:
                    Controllers[type] = null;
                    break;
            }
        }
        return Controllers[type];
    }

    /// <summary>
    /// Returns default(T) when the type is missing or its controller is another class.
    /// </summary>
    public T GetController<T>(ActivityType type, bool autoCreate = false) where T : IActivityController
    {
        IActivityController result = GetController(type, autoCreate);
        if (result != null && result is T)
            return (T)result;
        return default(T);
    }

    /// <summary>
    /// Drops the entry without calling Close on the controller.
    /// </summary>
    private void RemoveController(ActivityType type)
    {
        if (Controllers.ContainsKey(type))
            Controllers.Remove(type);
    }

    /// <summary>
    /// Never auto-creates. It returns null when the type has no controller.
    /// </summary>
    public ActivityUserModel GetUserModel(ActivityType type)
    {
        IActivityController controller = GetController(type);
        if (controller == null)
            return null;
        return controller.GetUserModel();
    }

    public T GetUserModel<T>(ActivityType type) where T : ActivityUserModel
    {
        ActivityUserModel result = GetUserModel(type);
        if (result != null && result is T)
            return (T)result;
        return default(T);
    }

    public void OnLevelStart()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnLevelStart();
        }
    }

    public void OnLevelWin()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnLevelWin();
        }
    }

    public void OnLevelComplete()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnLevelComplete();
        }
    }

    public void OnLevelLeaveWithoutMove()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnLevelLeaveWithoutMove();
        }
    }

    /// <summary>
    /// The first controller whose ShowLevelReward returns true handles the reward step. If none
    /// does, the reward panel is told one panel has finished.
    /// </summary>
    public void ShowLevelRewawrd()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null && item.Value.ShowLevelReward())
                return;
        }
        LevelController.Current.RewardPanelCtrl.FinishOnePanel();
    }

  /// <summary>
  /// Acts only for the current user. Each controller is closed with false before the dictionary is
  /// cleared, and the config model is reset and saved. The user data model is not touched here.
  /// </summary>
  private void Reset(UserModel userModel)
  {
    if (userModel.CurrUser)
    {
      foreach (var controller in Controllers)
      {
        if (controller.Value != null)
        {
          controller.Value.Close(false);
        }
      }
      Controllers.Clear();
      if (_confDataModel != null) { _confDataModel.Reset();  _confDataModel.Serialize(); }
    }
  }
    #region Static

    /// <summary>
    /// A type with no controller reads as Closed.
    /// </summary>
    public ActivityStatus GetActivityStatus(ActivityType type)
    {
        IActivityController controller = GetController(type);
        if (controller != null)
            return controller.GetActivityStatus();
        return ActivityStatus.Closed;
    }

    public bool GetIsShowAwardsInLevel(ActivityType type)
    {
        IActivityController controller = GetController(type);
        if (controller != null)
            return controller.GetIsShowAwardsInLevel();
        return false;
    }

    public bool GetIsShowMapEntry(ActivityType type)
    {
        IActivityController controller = GetController(type);
        if (controller != null)
            return controller.GetIsCanShowMapEntry();
        return false;
    }

    /// <summary>
    /// 获取该活动类型是否允许显示地图关卡上的装饰物
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool GetIsShowLvBtnDeco(ActivityType type)
    {
        // Picks one controller that has a deco and may show it. The latest user startTime wins,
        // and ties go to the larger config OpenTime. For example, A(start 50, open 5) and B(start
        // 50, open 10) pick B. A candidate whose start and open times are both 0 never beats the
        // initial values.
        long configsOpenTime = 0;
        long activiStartTime = 0;
        ActivityType lastedType = ActivityType.Undefined;
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers)
        {
            if (item.Value != null && item.Value.HasLvBtnDeco && item.Value.GetIsCanShowLvBtnDeco())
            {
                long startTime = item.Value.GetUserModel().startTime;
                long openTime = item.Value.GetConfig().OpenTime;
                if (startTime > activiStartTime || (startTime == activiStartTime && openTime > configsOpenTime))
                {
                    configsOpenTime = openTime;
                    activiStartTime = startTime;
                    lastedType = item.Value.GetActivityType();
                }
            }
        }
        // True only for the winning type, so at most one activity decorates the level buttons.
        return lastedType == type;
    }
    /// <summary>
    /// Config is saved first, then user data. The user model collects each live controller's model
    /// under its config ID.
    /// </summary>
    private void SerializeToJson()
    {
        if (_confDataModel != null) _confDataModel.Serialize();
        if (_userDataModel != null) _userDataModel.SerializeToJson(UserDataSerializeType.Local);
    }

    /// <summary>
    /// Must run before the manager is used. It loads the stored configs, binds the user's activity
    /// data model, and builds controllers with serverTime 0.
    /// </summary>
    public void OnGameInited()
    {
        _confDataModel.Deserialize();

        _userDataModel = GameManager.Instance.User.GetDataModel<ActivityUserDataModel>();

        UpdateActivitiesInfo(_confDataModel.Data.list, 0);
    }

    public ActivityConfigDataModel GetActivityConfigDataModel()
    {
        return _confDataModel;
    }

    public ActivityUserDataModel GetActivityUserModel()
    {
        return _userDataModel;
    }

    /// <summary>
    /// long.MaxValue when there is no controller or no config, so a comparison treats the activity
    /// as not yet open.
    /// </summary>
    public long GetConfigOpenTime(ActivityType activityType)
    {
        IActivityController controller = GetController(activityType);
        if (controller != null)
        {
            ActivityConfig config = controller.GetConfig();
            if (config != null)
                return config.OpenTime;
        }
        return long.MaxValue;
    }

    /// <summary>
    /// Get activity's server start time. long.MaxValue if no valid activity.
    /// </summary>
    /// <param name="activityType"></param>
    /// <returns></returns>
    public long GetStartTime(ActivityType activityType)
    {
        ActivityUserModel userModel = GetUserModel(activityType);
        if (userModel != null)
            return userModel.startTime;
        return long.MaxValue;
    }

    /// <summary>
    /// 0 when the type has no controller.
    /// </summary>
    public double GetTimeLeft(ActivityType activityType)
    {
        ActivityUserModel userModel = GetUserModel(activityType);
        if (userModel != null)
            return userModel.timeLeft;
        return 0;
    }

    /// <summary>
    /// Cutscene finish and close both make every controller recheck its level-button deco.
    /// </summary>
    private void OnActivityStartCutsceneFinished(ActivityType activityType)
    {
        UpdateActivityLvBtnDecoStatus();
    }

    private void OnActivityClosed(ActivityType activityType)
    {
        UpdateActivityLvBtnDecoStatus();
    }

    private void OnActivityAssetsDownloadCompleted(ActivityType activityType)
    {
        UpdateActivityLvBtnDecoStatus();
    }

    private void UpdateActivityLvBtnDecoStatus()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.UpdateLvBtnDecoStatus();
        }
    }

    private Dictionary<LevelGroupType, LevelStatus> _levelStatuses;
    /// <summary>
    /// Replaces any existing status for the group, so each group holds at most one entry.
    /// </summary>
    public void AddLevelStatus(LevelGroupType type, int level)
    {
        RemoveLevelStatus(type);
        _levelStatuses.Add(type, new LevelStatus(GameManager.Instance.User, level, type));
    }

    public void RemoveLevelStatus(LevelGroupType type)
    {
        if (_levelStatuses.ContainsKey(type)) _levelStatuses.Remove(type);
    }

    public LevelStatus GetLevelStatus(LevelGroupType type)
    {
        if (_levelStatuses.ContainsKey(type)) return _levelStatuses[type];
        return null;
    }

    /// <summary>
    /// Returns the first group whose level matches, in enumeration order.
    /// </summary>
    public LevelStatus GetLevelStatus(int level)
    {
        foreach(KeyValuePair<LevelGroupType, LevelStatus> item in _levelStatuses){
            if (item.Value.Level == level) return item.Value;
        }
        return null;
    }

    /// <summary>
    /// Only the beach group maps to a controller. Every other case, including a missing controller,
    /// gives -1.
    /// </summary>
    public int GetLevelId(LevelGroupType type)
    {
        if (type == LevelGroupType.BeachActivity)
        {
            BeachActivityController controller = GetController<BeachActivityController>(ActivityType.Summer_Event_A);
            if (controller != null)
                return controller.GetLevelId();
        }

        return -1;
    }

    public void OnUserLogin()
    {
        foreach(KeyValuePair<ActivityType, IActivityController> item in Controllers){
            if (item.Value != null)
                item.Value.OnUserLogin();
        }
    }

    private void OnPrepareQuitGame()
    {
        foreach (KeyValuePair<ActivityType, IActivityController> item in Controllers)
        {
            if (item.Value != null)
                item.Value.OnPrepareQuitGame();
        }
    }

    /// <summary>
    /// False when the type has no controller.
    /// </summary>
    public bool GetIsResReady(ActivityType activityType)
    {
        IActivityController controller = GetController(activityType);
        return controller != null && controller.IsResReady;
    }

    private int[] _animatingEntryGroups;

    /// <summary>
    /// Scans the stored configs of this type whose saved data is both closed and had its opening
    /// cutscene triggered. It picks the latest startAt, and ties go to the larger activityID. For
    /// example, two configs with startAt 100 and IDs 4 and 6 pick 6. It returns a new T loaded from
    /// that saved JSON, or null when none match.
    /// </summary>
    public T GetLastCloseUserModel<T>(ActivityType type) where T : ActivityUserModel
    {
        MTJSONObject activityConfig = null;
        MTJSONObject controllerJsonData = null;
        if(_confDataModel.Data != null && _userDataModel.Data != null) {
            List<MTJSONObject> confList = _confDataModel.Data.list;
            MTJSONObject userData = _userDataModel.Data;
            foreach(MTJSONObject item in confList) {
                if(item.GetString("type", string.Empty) == type.ToString()){
                    MTJSONObject data = userData.Get(item.GetInt("activityID", 0).ToString());
                    if(data != null && data.GetBool("isClosed", false) && 
                        data.GetBool("isOpenCutsceneTriggered", false)) {
                        if(activityConfig == null) {
                            activityConfig = item;
                            controllerJsonData = data;
                        }
                        else if(item.GetLong("startAt", 0) > activityConfig.GetLong("startAt", 0)) {
                            activityConfig = item;
                            controllerJsonData = data;
                        }
                        else if(item.GetLong("startAt", 0) == activityConfig.GetLong("startAt", 0) && item.GetInt("activityID", 0) > activityConfig.GetInt("activityID", 0)) {
                            activityConfig = item;
                            controllerJsonData = data;
                        }
                    }
                }
            }
        }
        if(activityConfig != null && controllerJsonData != null) {
            // Activator.CreateInstance<T> needs T to have a public parameterless constructor.
            T result = System.Activator.CreateInstance<T>();
            result.DeserializeFromJson(controllerJsonData);
            return result;
        }
        return null;
    }
    #endregion
}
