/*
 * Runs the map scene: keeps the environment status, decides whether the map camera can be operated
 * and whether the map manager is paused, loads and unloads map prefabs, and runs the friend-visit
 * flow. A Status change swaps the user-info parameters, recomputes operability and broadcasts
 * StatusUpdateEvent. Awake starts LoadMap in launch mode, and its completion callback calls
 * InitScene. GotoMap unloads the current map, records the new map type, then runs LoadMap beside
 * OnProcess, which mirrors load progress on the loading tips. Visits move through the _visitStep
 * state machine in TryVisitNextStep, driven by StartVisit, the server's visit-finished event and
 * FinishedVisit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MTUnity;
using MTUnity.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// HopEnvController is a Controller, Operate Data of Model and pass status to View.
public class HopEnvController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance, which Current returns.
    /// </summary>
    private static HopEnvController _current;
    public static HopEnvController Current
    {
        get { return _current; }
    }
    public MapCamera mapCamera;
    public Canvas uiRoot;
    public Canvas uiOverlayRoot;
    /// <summary>
    /// Id of the skin open in the customize panel; while it is non-empty, Editer status is not
    /// operable (see UpdateOperable).
    /// </summary>
    private string _editerSkinId = string.Empty;
    /// <summary>
    /// Event names broadcast through EventManager; StatusUpdateEvent carries the new status as its
    /// argument.
    /// </summary>
    public static string StatusUpdateEvent = "HopEnvControllerStatusUpdateEvent";
    public static string InitFinishedEvent = "HopEnvControllerInitFinishedEvent";
    public static string MapChangeFinishedEvent = "MapChangeFinishedEvent";
    public static string MapChangeStartEvent = "MapChangeStartEvent";
    public static string BeforeEnterMapAnimEvent = "BeforeEnterMapAnimEvent";
    public static string AfterEnterMapAnimEvent = "AfterEnterMapAnimEvent";

    #region Visit

    /// <summary>
    /// Visit state machine: -1 idle, 0 request sent and loading shown, 1 waiting for the visit
    /// model, 2 visiting, 3 and 4 returning home, -2 and -3 handling a failed server reply.
    /// </summary>
    private int _visitStep = -1;
    private string _visitId = string.Empty;
    private string _visitFbId = string.Empty;
    private string _visitFbName = string.Empty;
    /// <summary>
    /// True for every step except -1, so it also covers the loading and return steps, not only the
    /// visit itself.
    /// </summary>
    public bool IsVisitAction
    {
        get
        { return _visitStep != -1; }
    }
    public string VisitId
    {
        get { return _visitId; }
    }

    public string VisitFbId
    {
        get { return _visitFbId; }
    }

    public string VisitFbName
    {
        get { return _visitFbName; }
    }

    /// <summary>
    /// Gives 0 when no visit user model has been built.
    /// </summary>
    public int VisitAvatarId
    {
        get
        {
            if (_visitUserModel == null)
            {
                return 0;
            }
            return _visitUserModel.avataId;
        }
    }
    private VisitFriendType _visitFriendType;
    public VisitFriendType VisitFriendType
    {
        get { return _visitFriendType; }
    }
    /// <summary>
    /// Status to restore when a visit ends; None means step 4 falls back to LastStatus.
    /// ResetVisitInfo sets it back to None.
    /// </summary>
    private HopEnvStatus _visitBackStatus = HopEnvStatus.None;

    public HopEnvStatus VisitBackStatus
    {
        get { return _visitBackStatus; }
        set { _visitBackStatus = value; }
    }

    /// <summary>
    /// When non-empty, OnVisitInitEnd ignores any server id and generates a local visit with this
    /// key, and the camera is not moved on entering or leaving the visit.
    /// </summary>
    private string _fakeSkinKey = string.Empty;

    public void SetFakeSkinKey(string key)
    {
        _fakeSkinKey = key;
    }

    private UserModel _visitUserModel = null;
    #endregion


    private HopEnvStatus _lastStatus = HopEnvStatus.None;
    public HopEnvStatus LastStatus
    {
        get { return _lastStatus; }
    }
    
    private HopEnvStatus _status = HopEnvStatus.None;
    public HopEnvStatus Status
    {
        get { return _status; }
        // The previous value is saved before the overwrite, so LastStatus always holds the status
        // just before this assignment, even when the same value is set twice.
        set
        {
            _lastStatus = _status;
            _status = value;
            if (UserInfo.Current != null)
            {
                // Visit and Cutscene clear the user-info base, BeachPartyMap uses the activity
                // parameter set, and every other status uses the default set.
                if (_status == HopEnvStatus.Visit || _status == HopEnvStatus.Cutscene)
                {
                    UserInfo.Current.SetBase(null);
                }
                else if (_status == HopEnvStatus.BeachPartyMap)
                {
                    UserInfo.Current.SetBase(_activityUserInfoParams);
                }
                else
                {
                    UserInfo.Current.SetBase(_userInfoParams);
                }
            }
            // Operability depends on Status, so it is recomputed before listeners hear of the
            // change.
            UpdateOperable();
            EventManager.ExecuteEvent(StatusUpdateEvent, _status);
        }
    }

    /// <summary>
    /// Keeps the edited skin id so UpdateOperable can block camera input in Editer status while a
    /// skin is being edited.
    /// </summary>
    public void UpdateEditerSkin(string id, SkinCustomizePanelEntry entry)
    {
        _editerSkinId = id;
        UpdateOperable();
    }

    private MapManager _mapManager;
    /// <summary>
    /// Recomputes operability when overlay boxes change, but only while a map scene is active.
    /// </summary>
    public void OnUIBoxOverlayInfoChangedEvent()
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            UpdateOperable();
        }
    }

    public void OnTuorialStart(string tutorialId)
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            UpdateOperable();
        }
    }

    private UserInfoParams _visitUserInfoParams = new UserInfoParams(false); // fix userinfo is null
    private UserInfoParams _activityUserInfoParams = new UserInfoParams(true, true, true, true, false);
    private UserInfoParams _userInfoParams = new UserInfoParams(true);
    /// <summary>
    /// Camera input needs no overlay box, no blocking cutscene and no running tutorial, and then
    /// only Normal, Visit, BeachPartyMap, or Editer with no skin being edited. The map manager is
    /// paused in every status except Normal and BeachPartyMap, and whenever an overlay box exists,
    /// so Visit is operable yet paused.
    /// </summary>
    public void UpdateOperable()
    {
        bool canOperable = 
            !UIBoxOverlay.HasBox()
            && !CutsceneManager.Current.Has(CutsceneStartType.Block)
            && TutorialManager.Current.Tutorial == null;
        if (canOperable)
        {
            // && binds tighter than ||, so the empty-skin check applies only to Editer.
            canOperable = Status == HopEnvStatus.Normal
                || Status == HopEnvStatus.Visit
                || Status == HopEnvStatus.BeachPartyMap
                || Status == HopEnvStatus.Editer && _editerSkinId == string.Empty;
        }
        mapCamera.Operable = canOperable;
        MapManager mapManager = MapManager.Current;
        if (mapManager != null)
        {
            mapManager.SetPause((Status != HopEnvStatus.Normal && Status != HopEnvStatus.BeachPartyMap) || UIBoxOverlay.HasBox());
        }
    }

    /// <summary>
    /// True shows both canvases and fully starts the scene; false only hides them, as Awake does
    /// until the launch load has finished.
    /// </summary>
    public void InitScene(bool value)
    {
        uiRoot.gameObject.SetActive(value);
        uiOverlayRoot.gameObject.SetActive(value);

        if (value)
        {
            // Assigning Status here also swaps the user-info parameters and recomputes operability
            // for the map being entered.
            if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
            {
                Status = HopEnvStatus.BeachPartyMap;
            }
            else
            {
                Status = HopEnvStatus.Normal;
            }

            FPSHelper.Instance.StartEventRecord(SceneType.MapScene.ToString());
            UIManager.Instance.SetCanvas(uiRoot);
            BubbleExtension.SetBubbleParent(UIManager.Instance.GetHolderByType(UIHolderType.HUD), uiRoot);
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
            TransformUtil.AddChild(null, MapManager.Current.transform, false);
            MapManager.Current.Init();
            EventManager.ExecuteEvent(InitFinishedEvent);
            // 粗粒度action开放
            OrderActionManager.RegisterAction(new OrderActionFacebookConnectAward());
            OrderActionManager.RegisterAction(new OrderActionPurchaseNotice());
            OrderActionManager.RegisterAction(ActivityManager.Instance);
            OrderActionManager.RegisterAction(new OrderActionUnlockProp());
            OrderActionManager.RegisterAction(new OrderActionTaskUpdateShow());
            OrderActionManager.RegisterAction(new OrderActionEvaluationBox());
            OrderActionManager.RegisterAction(new OrderActionVersonUpdateMailBox());
            OrderActionManager.RegisterAction(new OrderActionDailyBonus());
            OrderActionManager.RegisterAction(new OrderActionUserSyncChoose());
            OrderActionManager.RegisterAction(new OrderActionDeepLinkAward());
            OrderActionManager.RegisterAction(PromotionManager.Instance);
        }
    }

    public void OnLoadingFinished()
    {
        EventManager.ExecuteEvent(AfterEnterMapAnimEvent);
    }
    /// <summary>
    /// Runs when the new map is ready but before its enter animation; MapChangeFinishedEvent fires
    /// only when isChangeMap is true.
    /// </summary>
    public void OnLoadingFinishedBeforeAnim(bool isChangeMap)
    {
        EventManager.ExecuteEvent(BeforeEnterMapAnimEvent);
        if (isChangeMap)
        {
            EventManager.ExecuteEvent(MapChangeFinishedEvent);
        }
        UpdateOperable();
    }

    /// <summary>
    /// Matches mapName against MapType names; any other name, null included, falls back to House.
    /// </summary>
    public void ChangeMap(string mapName, System.Action callBack = null)
    {
        if (mapName == MapType.House.ToString())
        {
            GotoMap(callBack, MapType.House);
        }
        else if (mapName == MapType.Island.ToString())
        {
            GotoMap(callBack, MapType.Island);
        }
        else if (mapName == MapType.BeachParty.ToString())
        {
            GotoMap(callBack, MapType.BeachParty);
        }
        else
        {
            GotoMap(callBack, MapType.House);
        }
    }

    /// <summary>
    /// Order matters: progress is reset to 0 before OnProcess starts watching it, the old map is
    /// unloaded with the next type so areas can be cached for BeachParty, and CurrentMap is set
    /// before LoadMap reads it after its first frame.
    /// </summary>
    public void GotoMap(System.Action callBack = null, MapType mapType = MapType.House)
    {
        EventManager.ExecuteEvent(MapChangeStartEvent);
        _loadMapProcess = 0;
        StartCoroutine(OnProcess(callBack));
        UnLoadMap(mapType);
        GameManager.Instance.User.CurrentMap = mapType;
        StartCoroutine(LoadMap());
    }

    /// <summary>
    /// Polls _loadMapProcess each frame and forwards changes to the loading tips. With no
    /// LoadingTips instance it exits at once, and the callback and the steps after the loop never
    /// run.
    /// </summary>
    private IEnumerator OnProcess(System.Action callBack)
    {
        if (LoadingTips.Instance == null)
        {
            yield break;
        }
        float lastProcess = _loadMapProcess;
        // The loop ends only once SetProcess has stored a value of 1 or more.
        while (lastProcess < 1)
        {
            // CompareTo acts as an exact float comparison here, so SetProgress is called only when
            // the value has changed.
            if (_loadMapProcess.CompareTo(lastProcess) != 0)
            {
                LoadingTips.Instance.SetProgress(_loadMapProcess);
                lastProcess = _loadMapProcess;
            }
            yield return null;
        }
        LoadingTips.Instance.SetProgress(1);
        // The caller's callback and AfterEnterMapAnimEvent run in Hide's completion callback,
        // while the map init, operability update and BeforeEnterMapAnimEvent below run right after
        // Hide is called.
        LoadingTips.Instance.Hide(() =>
        {
            if (callBack != null)
            {
                callBack.Invoke();
            }
            OnLoadingFinished();
        });
        MapManager.Current.Init();
        UpdateOperable();
        OnLoadingFinishedBeforeAnim(true);
    }

    private float _loadMapProcess = 0;
    /// <summary>
    /// Instantiates the prefab for CurrentMap, gives its MapManager the right user and the map
    /// camera, then waits on its resource loading with SetProcess reporting progress.
    /// </summary>
    public IEnumerator LoadMap(bool isLaunch = false, System.Action onLoadedCallback = null)
    {
        // Waits one frame first, so a caller such as GotoMap has set CurrentMap and unloaded the
        // old map before the type is read.
        yield return null;
        // On launch from the loading scene, the last map is restored if it can still be entered,
        // otherwise House is used.
        if (isLaunch && GameManager.Instance.LastSceneType == SceneType.LoadingScene)
        {
            if (!CanEnterMap(GameManager.Instance.User.LastMap.ToString()))
            {
                GameManager.Instance.User.CurrentMap = MapType.House;
            }
            else
            {
                GameManager.Instance.User.CurrentMap = GameManager.Instance.User.LastMap;
            }
        }
        // BeachParty is kept only while the summer activity is started, completed or timed out;
        // otherwise the user's top map is used, and House if that cannot be entered.
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
        {
            switch (ActivityManager.Instance.GetActivityStatus(ActivityType.Summer_Event_A))
            {
                case ActivityStatus.Started:
                case ActivityStatus.Completed:
                case ActivityStatus.TimeUp:
                    //比较特殊，即便超时也需要让进入
                    break;
                default:
                    GameManager.Instance.User.CurrentMap = GameManager.Instance.User.CurrentTopMap();
                    if (!CanEnterMap(GameManager.Instance.User.CurrentMap.ToString()))
                    {
                        GameManager.Instance.User.CurrentMap = MapType.House;
                    }
                    break;
            }
        }

        String currentMapName = GameManager.Instance.User.CurrentMap.ToString();
        // For example, CurrentMap Island loads .../HopEnv/Default/IslandDefault/HopEnv.prefab.
        GameObject mapMGO = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/Default/" + currentMapName + "Default/HopEnv.prefab", true, true, true);
        mapMGO.name = "HopEnv";
        // At launch the map is parented under this controller; on a map change it is added with a
        // null parent and the map's music starts.
        if (!isLaunch)
        {
            TransformUtil.AddChild(null, mapMGO.transform, false);
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
        }
        else
        {
            TransformUtil.AddChild(transform, mapMGO.transform, false);
        }
        _mapManager = mapMGO.GetComponent<MapManager>();
        // During a visit with a built model the map shows the visited user's data, otherwise the
        // player's own.
        if (_status == HopEnvStatus.Visit && _visitUserModel != null)
        {
            _mapManager.User = _visitUserModel;
        }
        else
        {
            _mapManager.User = GameManager.Instance.User;
        }
        _mapManager.mapCamera = this.mapCamera;
        yield return _mapManager.LoadResouce(SetProcess, onLoadedCallback);
    }
    /// <summary>
    /// Returns false when the area is locked, calling lockTipCallBack only if popUpAlert is set and
    /// a callback is given, or when the entrance still lacks unlock assets, showing the download
    /// box if popUpAlert is set. IsMapAreaUnlock checks the key exists before the indexer below
    /// reads it.
    /// </summary>
    public bool CanEnterMap(string mapType, bool popUpAlert= false, System.Action lockTipCallBack = null)
    {
        if (!IsMapAreaUnlock(mapType))
        {
            if (popUpAlert && lockTipCallBack != null)
            {
                lockTipCallBack.Invoke();
            }
            return false;
        }
        AreaItem entrance = AreaConfig.Current.mapEntrance[mapType];
        if (entrance.HasUnlockMissingAsset())
        {  
            if (popUpAlert)
            {
                PopupPanelManager.Current.ShowResourcesDownloadBox();
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// A name missing from mapEntrance counts as locked instead of failing the lookup.
    /// </summary>
    public bool IsMapAreaUnlock(string mapType)
    {
        if (!AreaConfig.Current.mapEntrance.ContainsKey(mapType))
        {
            return false;
        }
        AreaItem entrance = AreaConfig.Current.mapEntrance[mapType];
        if (!entrance.IsActive(GameManager.Instance.User))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// With a loading scene, progress goes straight to the loading bar's 0.6–1.0 range (progress
    /// 0.5 gives about 0.6 + 0.2 = 0.8) and _loadMapProcess is left unchanged; otherwise the raw
    /// value is stored for OnProcess.
    /// </summary>
    private void SetProcess(float progress)
    {        
        if (GameManager.Instance.HasLoadingScene)
        {
            LoadingTips.Instance.SetProgress(0.6f + 0.39999998f * progress);
        }
        else
        {
            _loadMapProcess = progress;
        }
    }

    /// <summary>
    /// Nothing is destroyed when no map is loaded, but background music is stopped in either case.
    /// </summary>
    public void UnLoadMap(MapType nextMapType)
    {
        if (_mapManager != null && _mapManager.gameObject != null)
        {
            #region 非关卡地图逻辑
            // When the next map is BeachParty, every area of the current map caches its game
            // objects before the map is destroyed.
            if (nextMapType == MapType.BeachParty)
            {
                //先缓存起来
                foreach (KeyValuePair<string, MapArea>kv in MapManager.Current.mapArea)
                {
                    kv.Value.CashGameObject();
                }
            }
            #endregion
            // Cutscenes are stopped before the map is destroyed, and both MapManager.Current and
            // _mapManager are cleared so later checks see no map.
            CutsceneManager.Current.StopAllCutScene();
            GameObject.Destroy(_mapManager.gameObject);
            MapManager.Current = null;
            _mapManager = null;
        }
        SoundManager.Instance.StopBGMusic();
    }

    /// <summary>
    /// Registers the event handlers, each one undone in OnDestroy, then starts the launch load.
    /// </summary>
    private void Awake()
    {
        _current = this;
        EventManager.RegisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.RegisterEvent<string, SkinCustomizePanelEntry>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
        EventManager.RegisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTaskEvent);
        EventManager.RegisterEvent<string>(TutorialManager.TutorialStartEvent, OnTuorialStart);
        EventManager.RegisterEvent<string>(CutsceneManager.EventCutsceneTrigger, OnEventCutSceneTrigger);
        // LoadMap waits one frame before doing anything, so InitScene(false) hides the UI first;
        // OnMapLoadFinished later calls InitScene again.
        StartCoroutine(LoadMap(true, OnMapLoadFinished));
        InitScene(false);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.UnregisterEvent<string, SkinCustomizePanelEntry>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
        EventManager.UnregisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTaskEvent);
        EventManager.UnregisterEvent<string>(TutorialManager.TutorialStartEvent, OnTuorialStart);
        EventManager.UnregisterEvent<string>(CutsceneManager.EventCutsceneTrigger, OnEventCutSceneTrigger);
    }

    /// <summary>
    /// In the launcher scene the map scene is made active, the UI stays hidden, no friend list is
    /// requested and RequestMailList receives true; otherwise the scene is fully started and the
    /// friend list requested.
    /// </summary>
    private void OnMapLoadFinished()
    {
        bool visitFriend = true;
        if (GameManager.Instance.isLauncherScene())
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneType.MapScene.ToString()));
            visitFriend = false;
        }
        InitScene(visitFriend);
        if (visitFriend)
        {
            GameServerHelper.Instance.GetFriendList(false);
        }
        MailManager.current.RequestMailList(!visitFriend);

        // The in-memory texture check runs only in cheat mode.
        if (GameManager.Instance.IsCheat)
        {
            ResourceCheckManager.Instance.CheckTextureInMemory();
        }
    }

    /// <summary>
    /// Stores the map type of the first entrance whose activeTask equals the new task; newOpenMap
    /// is left unchanged when none match.
    /// </summary>
    private void OnNewTaskEvent(string task)
    {
        var it = AreaConfig.Current.mapEntrance.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value.activeTask == task)
            {
                newOpenMap = it.Current.Value.MapType;
                break;
            }
        }
    }

    /// <summary>
    /// Unlocks the characters and fun facts listed in the triggering cutscene's event config for
    /// the player.
    /// </summary>
    private void OnEventCutSceneTrigger(string eventCutsceneName)
    {
        EventConfigItem configItem = EventConfig.Current.GetConfigItem(eventCutsceneName);
        if (configItem.unlockCharactors.Length >= 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockCharactors(configItem.unlockCharactors);
        }
        if (configItem.unlockFacts.Length >= 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockFunFacts(configItem.unlockFacts);
        }
    }

    private void CheckAddAutoShowStartCallOnce()
    {
    }

    /// <summary>
    /// Map type most recently unlocked by a new task; empty until OnNewTaskEvent finds a match.
    /// </summary>
    public string newOpenMap = string.Empty;
    #region visit 逻辑
    /// <summary>
    /// Advances the visit according to _visitStep; it is re-entered from loading show and hide
    /// callbacks, StartVisit, FinishedVisit and OnVisitInitEnd.
    /// </summary>
    private void TryVisitNextStep()
    {
        if (_visitStep == 0)
        {
            GameServerHelper.Instance.CurrUserVisit(_visitId);
            // Step 0 moves to 1 only when the loading animation finishes and only if the step is
            // still 0, so a -2 set meanwhile by a failed reply leads into the failure branch
            // instead.
            LoadingTips.Instance.Show(false, () =>
            {
                if (_visitStep == 0)
                {
                    _visitStep++;
                }
                TryVisitNextStep();
            }, LoadingAnimBase.LoadingAnimType.LoadingAnim);
        }
        else if (_visitStep == -2)
        {
            // Moving to -3 before hiding means the hide callback reaches the disconnect branch
            // below.
            _visitStep = -3;
            LoadingTips.Instance.Hide(TryVisitNextStep);
        }
        else if (_visitStep == -3)
        {
            ResetVisitInfo();
            PopupPanelManager.Current.ShowNetworkDisconnectivityBox();
        }
        else if (_visitStep == 1)
        {
            // Step 1 proceeds only once OnVisitInitEnd has built the model; if the reply arrives
            // later, OnVisitInitEnd calls back here itself.
            if (_visitUserModel != null)
            {
                _visitStep++;
                MapManager.Current.User = _visitUserModel;
                // Map asset downloads for the visited user are requested only for Facebook
                // friends.
                if(_visitFriendType == VisitFriendType.FacebookFriend)
                {
                    GameManager.Instance.UpdateMapResouceAssetsDownloader(_visitUserModel, 0);
                }
                // Entering Visit stores the pre-visit status in LastStatus, which step 4 can
                // restore.
                Status = HopEnvStatus.Visit;
                UserInfo.Current.Show(_visitUserInfoParams);
                LoadingTips.Instance.Hide(null);
                SoundManager.Instance.PlaySocialBGM();
                if (string.IsNullOrEmpty(_fakeSkinKey))
                {
                    mapCamera.ViewViewPoint(MapManager.Current.visitMapCameraViewPoint);
                }
            }
        }
        else if (_visitStep == 3)
        {
            _visitStep++;
            LoadingTips.Instance.Show(false, TryVisitNextStep, LoadingAnimBase.LoadingAnimType.LoadingAnim);
        }
        else if (_visitStep == 4)
        {
            MapManager.Current.User = GameManager.Instance.User;
            // With no back status set, LastStatus is restored, the status held just before the
            // latest Status assignment.
            if (_visitBackStatus == HopEnvStatus.None)
            {                
                Status = LastStatus;
            }
            else
            {
                Status = _visitBackStatus;                
            }
            UserInfo.Current.Hide(_visitUserInfoParams);
            mapCamera.SetOrthographicSizeToDefault();
            if (string.IsNullOrEmpty(_fakeSkinKey))
            {
                mapCamera.ViewPosition(MapManager.Current.Charactors["C1"].transform.position, -1);
            }
            LoadingTips.Instance.Hide(null);
            ResetVisitInfo();
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
        }
    }

    /// <summary>
    /// Returns to idle and saves; _visitId, the fb id and name, and the friend type are left as
    /// they are.
    /// </summary>
    private void ResetVisitInfo()
    {
        _visitStep = -1;
        _fakeSkinKey = string.Empty;
        _visitBackStatus = HopEnvStatus.None;
        _visitUserModel = null;
        GameManager.Instance.SaveData();
    }

    /// <summary>
    /// Ignored unless idle. A non-empty id requires network connectivity, and returns without
    /// starting when the check fails; an empty id skips that check.
    /// </summary>
    public void StartVisit(string id)
    {
        if (_visitStep != -1)
        {
            return;
        }
        if (!string.IsNullOrEmpty(id))
        {
            if (!MTUnity.Singleton<NetworkStatus>.Instance.IsConnectivityWithFailedNotice())
            {
                return;
            }
        }

        _visitStep = 0;
        _visitId = id;
        TryVisitNextStep();
    }

    /// <summary>
    /// A null reply for a requested id counts as failure: the step becomes -2 and, if step 1 is
    /// already waiting, the failure branch starts now; at step 0 the loading callback finds -2
    /// instead.
    /// </summary>
    private void OnVisitInitEnd(MTJSONObject json)
    {
        bool startTry = _visitStep == 1;
        if (!string.IsNullOrEmpty(_visitId) && json == null)
        {
            _visitStep = -2;
            if (startTry)
            {
                TryVisitNextStep();
            }
            return;
        }
        _visitId = string.Empty;
        // The reply's vid is used only when no fake skin key is set and the reply has entries;
        // otherwise the locally generated visit below is built.
        if (string.IsNullOrEmpty(_fakeSkinKey) && json != null && json.count > 0)
        {
            _visitId = json.GetString("vid", string.Empty);
        }
        if (!string.IsNullOrEmpty(_visitId))
        {
            _visitUserModel = UserModel.Create(false, json, UserDataDeserializeType.Local);
            _visitFbId = json.GetString("vfbId", string.Empty);
            _visitFbName = json.GetString("vfbName", string.Empty);
            _visitUserModel.UpdateNoticeSkin(GameManager.Instance.User);
            FriendModel friendModel = GameManager.Instance.User.GetFriendModel(_visitId);
            if (friendModel == null)
            {
                // 从玩家随机表里拿到的朋友
                _visitFriendType = VisitFriendType.ServerRandom;
            }
            else if (friendModel.isFriendType(FriendType.MM))
            {
                //是默认的好友，说明来自默认好友表
                _visitFriendType = VisitFriendType.DefaultFriend;
            }
            else
            {
                // 是玩家的朋友
                _visitFriendType = VisitFriendType.FacebookFriend;
            }
        }
        else
        {
            _visitFriendType = VisitFriendType.LocalRandom;
            _visitUserModel = GameManager.Instance.User.GenerateVisit(GameManager.Instance.User, _fakeSkinKey);
            _visitFbId = string.Empty;
            _visitFbName = string.Empty;
        }
        // Records the friend type and whether a fake skin key drove the visit.
        Tracker.Instance.TrackVisitFriends(_visitFriendType, !string.IsNullOrEmpty(_fakeSkinKey));
        if (startTry)
        {
            TryVisitNextStep();
        }
    }

    /// <summary>
    /// Jumps to step 3 whatever the current step, starting the return home.
    /// </summary>
    public void FinishedVisit()
    {
        _visitStep = 3;
        TryVisitNextStep();
    }

    #endregion
}
