using System.IO;
using UnityEngine;
using MTUnity;
using MTUnity.Utils;

/// <summary>
/// The object the first scene holds. Its start creates the managers, loads the user from the save
/// under the persistent data path (a new user when there is none) and enters the map scene.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public const string EVENT_ON_PREPARE_QUIT_GAME = "GameManager.EVENT_ON_PREPARE_QUIT_GAME";
    private const string SAVE_FILE = "user.json";

    private UserModel _user;
    public UserModel User
    {
        get { return _user; }
    }

    private SceneType _currSceneType = SceneType.None;
    public SceneType CurrSceneType
    {
        get { return _currSceneType; }
    }

    // The map scene is active once entered (OnMapEntered), not while it loads.
    private bool _mapEntered;

    private SceneType _lastSceneType = SceneType.None;
    public SceneType LastSceneType
    {
        get { return _lastSceneType; }
    }

    // The status of the level entered last through GotoLevelScene.
    private LevelStatus _currLevelStatus;
    public LevelStatus CurrLevelStatus
    {
        get { return _currLevelStatus; }
    }

    public int currLevel
    {
        get { return _user == null ? 0 : _user.CurrMaxLevel + 1; }
    }

    // The launch loads no loading scene of its own here.
    public bool HasLoadingScene
    {
        get { return false; }
    }

    public bool IsCheat
    {
        get { return PlayerPrefs.GetInt("GameManager.IsCheat") != 0; }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The loader comes first: it hands the blank-prefab table to the engine.
        new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
        // The first scene holds the error reporter beside this object.
        new GameObject("UnityPerformanceHelper").AddComponent<UnityPerformanceHelper>();
        new GameObject("HopPoolsManager").AddComponent<HopPoolsManager>().poolConfigs = PoolObjConfig.LoadAll();
    }

    private void Start()
    {
        LoadData();
        IAPConfig.Current.RegisterProducts();
        // The first scene holds the popup manager's object.
        _ = PopupPanelManager.Current;
        ActivityManager activityManager = ActivityManager.Instance;
        PromotionManager.Instance.Init();
        activityManager.OnGameInited();
        _lastSceneType = SceneType.LoadingScene;
        GotoMapScene();
    }

    private string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
    }

    private void LoadData()
    {
        MTJSONObject json = null;
        byte[] bytes = FileUtil.SafeReadAllBytes(SavePath);
        if (bytes != null && bytes.Length > 0)
        {
            json = MTJSON.Deserialize(System.Text.Encoding.UTF8.GetString(bytes), true);
        }
        _user = UserModel.Create(true, json, UserDataDeserializeType.Local);
        // As a login does, the user's save on the server is asked for once the user is loaded.
        GameServerHelper.Instance.GetUserData();
    }

    public void SaveData()
    {
        if (_user == null)
            return;
        FileUtil.SafeWriteAllText(SavePath, _user.SerializeToJson(UserDataSerializeType.Local).ToString());
    }

    /// <summary>
    /// Enters the map scene: its root object is the one holding HopEnvController, which loads the
    /// map. The enter-map events fire once the map has finished loading, as the loading screen's
    /// hide would fire them.
    /// </summary>
    public void GotoMapScene()
    {
        LeaveScene(SceneType.MapScene);
        FindObjectOfType<GameObjectPoolManager>().SwitchPlace(PoolPlace.Map);
        if (UserInfo.Current == null)
        {
            Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>("UserInfo")).GetComponent<UserInfo>();
        }
        EventManager.UnregisterEvent(HopEnvController.InitFinishedEvent, OnMapInitFinished);
        EventManager.RegisterEvent(HopEnvController.InitFinishedEvent, OnMapInitFinished);
        new GameObject(SceneType.MapScene.ToString()).AddComponent<HopEnvController>();
        // The map scene's HUD: the activity entries in their group and the play button with the
        // level-button decorations; each decides in its own Awake/UpdateView what shows.
        Transform uiRoot = HopEnvController.Current.uiRoot.transform;
        Transform entryGroup = AddHudChildren(uiRoot, typeof(MTUnity.UI.MapButtonEntryGroup));
        AddHudChildren(entryGroup,
            typeof(FoodTruckActivityEntry), typeof(SaveMoneyActivityEntry), typeof(BalloonActivityEntry),
            typeof(BeachActivityEntry), typeof(FindDucksActivityEntry), typeof(LuckyStreakActivityEntry),
            typeof(ToyCarRacingActivityEntry));
        // An entry whose activity has no controller waits hidden; the controller's UpdateView call
        // brings it in once the activity starts.
        for (int i = 0; i < entryGroup.childCount; i++)
        {
            ActivityEntry entry = entryGroup.GetChild(i).GetComponent<ActivityEntry>();
            if (ActivityManager.Instance.GetController(entry.GetActivityType()) == null)
            {
                entry.Hide(false);
            }
        }
        GameObject playButton = new GameObject("PlayButton");
        playButton.transform.SetParent(uiRoot, false);
        AddHudChildren(playButton.transform, typeof(FoodTruckActivityLvBtnDeco), typeof(BalloonActivityLvBtnDeco),
            typeof(FindDucksActivityLvBtnDeco), typeof(LuckyStreakActivityLvBtnDeco), typeof(ToyCarRacingActivityLvBtnDeco));
        // Both are the home map's screens, hidden on the beach party map.
        uiRoot.Find("MapButtonEntryGroup").gameObject.AddComponent<MapUIBase>();
        playButton.AddComponent<MapUIBase>();
    }

    // One child of parent per type: the art's prefab named after it, holding it as the
    // blank-prefab table or a placeholder gives it; returns the last.
    private static Transform AddHudChildren(Transform parent, params System.Type[] types)
    {
        GameObject child = null;
        foreach (System.Type type in types)
        {
            GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(type.Name);
            prefab.GetComponent(type);
            child = Instantiate(prefab, parent, false);
            child.name = type.Name;
        }
        return child.transform;
    }

    // InitFinishedEvent fires before the map registers its order actions, so the enter-map events
    // follow on the next frame.
    private void OnMapInitFinished()
    {
        EventManager.UnregisterEvent(HopEnvController.InitFinishedEvent, OnMapInitFinished);
        Invoke("OnMapEntered", 0f);
    }

    private void OnMapEntered()
    {
        _mapEntered = true;
        HopEnvController.Current.OnLoadingFinishedBeforeAnim(false);
        HopEnvController.Current.OnLoadingFinished();
    }

    public bool IsActiveMapScene()
    {
        return _currSceneType == SceneType.MapScene && _mapEntered;
    }

    public bool isMapScene()
    {
        return _currSceneType == SceneType.MapScene;
    }

    public bool isLauncherScene()
    {
        return _currSceneType == SceneType.LauncherScene;
    }

    /// <summary>
    /// Enters the level scene to play the level of status: the map is left as GotoMapScene leaves
    /// it, and the scene's root object is the one holding LevelController. Level play itself is
    /// its caller's.
    /// </summary>
    public void GotoLevelScene(LevelStatus status)
    {
        LeaveScene(SceneType.LevelScene);
        _currLevelStatus = status;
        new GameObject(SceneType.LevelScene.ToString()).AddComponent<LevelController>();
        // The loading screen's wallpaper hides once the level shows.
        EventManager.ExecuteEvent("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED");
    }

    // Destroys the root object of the scene being left and records it as the last scene. The old
    // scene is gone before the new one wakes, as a scene load unloads it; the shared UI moves along.
    private void LeaveScene(SceneType next)
    {
        UIManager.Instance.SetCanvas(null);
        if (HopEnvController.Current != null)
        {
            DestroyImmediate(HopEnvController.Current.gameObject);
        }
        // The map object sits at the scene's root once loaded.
        if (MapManager.Current != null)
        {
            DestroyImmediate(MapManager.Current.gameObject);
        }
        if (LevelController.Current != null)
        {
            DestroyImmediate(LevelController.Current.gameObject);
        }
        if (_currSceneType != SceneType.None)
        {
            _lastSceneType = _currSceneType;
        }
        _currSceneType = next;
        _mapEntered = false;
    }

    /// <summary>
    /// The user's data was replaced by the server's: the new data is saved at once.
    /// </summary>
    public void OnUserDataUpdated()
    {
        SaveData();
    }

    // Map art is blank placeholders here, so there is nothing to download for a visited map.
    public void UpdateMapResouceAssetsDownloader(UserModel user, int priority)
    {
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveData();
        }
    }

    private void OnApplicationQuit()
    {
        EventManager.ExecuteEvent(EVENT_ON_PREPARE_QUIT_GAME);
        SaveData();
    }
}
