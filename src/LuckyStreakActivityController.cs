/*
 * Runs a daily lucky-streak activity: it counts consecutive wins on main or bonus levels, maps
 * that count to tiers of auto-start prop rewards, and drives the map carriage, the map entry
 * button and the level-button decoration. Server data arrives through SetUserModelData, which
 * refreshes the entry and the carriage. The map scene then calls CheckMapSceneAutoShow to play the
 * opening or closing cutscene, and the cutscene's finish handler unlocks normal display.
 * OnLevelStart zeroes the stored streak and keeps the previous value locally, so that only
 * OnLevelWin restores it, plus one. Init must run before GetAwards has tiers, and Close or Kill
 * undo its event registration.
 */
using System.Collections.Generic;
using MTUnity;
using MTUnity.Utils;
using UnityEngine;

public class LuckyStreakActivityController : ActivityController
{
    /// <summary>
    /// Upper bound used only when a won streak is reported to tracking; GetAwards caps separately,
    /// at the last configured tier.
    /// </summary>
    public const int MAX_STREAK_COUNT = 6; 

    // ab src
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/MapUILuckyStreak.prefab"; 
    public const string LEVEL_START_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_StartBox.prefab";
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_LevelIcon.png";
    public const string MAP_CAR_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/DailyEventLuckyStreak_Map.prefab";
    public const string ADD_FIVE_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_QuitComfirm.prefab";
    public const string GRADE_ICON_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_GradeIcon{0}.png";
    /// <summary>
    /// {0} takes one of the cutscene names below. The finish handler compares the played cutscene's
    /// name with the bare name, not with this path.
    /// </summary>
    public const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/Cutscenes/{0}.prefab";

    /// <summary>
    /// One opening and one closing cutscene per map type; the current map, House or Island, picks
    /// which one is played.
    /// </summary>
    private const string _CUTSCENE_START_HOUSE = "E_LuckyStreak_Intro";
	private const string _CUTSCENE_CLOSE_HOUSE = "E_LuckyStreak_End";
    private const string _CUTSCENE_START_ISLAND = "E_LuckyStreak_Intro_Island";
    private const string _CUTSCENE_CLOSE_ISLAND = "E_LuckyStreak_End_Island";

    /// <summary>
    /// Set by a qualifying win and consumed once by ShowLevelReward.
    /// </summary>
    private bool _needShowLevelRewardUI = false;
    /// <summary>
    /// Guards Init so that the event registration and the award tiers are set up once; Close and
    /// Kill clear it.
    /// </summary>
    private bool _isInited = false;
    /// <summary>
    /// True from the moment a cutscene is started until its finish handler runs; while set it
    /// blocks a second cutscene, carriage clicks and destruction of the carriage.
    /// </summary>
    private bool _isPlayingCutScene = false;
    /// <summary>
    /// Created lazily by UpdateMapCar, kept across scene loads, and destroyed only after the
    /// closing cutscene has finished.
    /// </summary>
    private LuckyStreakCarriage _mapCar;
    private LuckyStreakActivityUserModel _userModel = new LuckyStreakActivityUserModel();
    /// <summary>
    /// Stays -1 until the first qualifying level start in this session. GetStreakCount(true) then
    /// returns -1, GetAwards turns that into null, and UpdateBtnStatus treats it as no increase.
    /// </summary>
    private int _streakCountBeforeLevel = -1;//local data, save for showing increasing anim.
	/// <summary>
	/// Index i holds the rewards for a streak of i; Init fills it.
	/// </summary>
	private List<List<SystemAwardItem>> _awardsConf = new List<List<SystemAwardItem>>();

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_LuckyStreak;
    }

    public override string GetActivityName()
    {
        return "幸运连胜活动";
    }

    public override string[] GetABNames()
    {
        string[] abNames = new string[]
        {
            "dailyeventluckystreak.ab"
        };

        return abNames;
    }

    public override void Init()
    {
        if (false == _isInited)
        {
            // Keeps the carriage's visibility in step with the visit state; Close and Kill
            // unregister it again.
            EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);

			// The empty placeholder keeps each list's index equal to its streak count. A new round
			// starts the lists again.
			_awardsConf.Clear();
			_awardsConf.Add(new List<SystemAwardItem>());
			// Each tier adds one prop type for each of the first three wins, and after that the
			// counts rise one type at a time: win 1 gives one Square, win 3 adds a ColorBomb, and
			// win 6 gives two of each type.
			List<SystemAwardItem> winFirstConf = new List<SystemAwardItem>();
			winFirstConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
            _awardsConf.Add(winFirstConf);

			List<SystemAwardItem> winSecondConf= new List<SystemAwardItem>();
			winSecondConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
			winSecondConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line, 1));
			_awardsConf.Add(winSecondConf);

			List<SystemAwardItem> winThirdConf= new List<SystemAwardItem>();
			winThirdConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
			winThirdConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line, 1));
			winThirdConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
			_awardsConf.Add(winThirdConf);

			List<SystemAwardItem> winFourConf= new List<SystemAwardItem>();
			winFourConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 2));
			winFourConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line, 1));
			winFourConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
			_awardsConf.Add(winFourConf);

			List<SystemAwardItem> winFifthConf= new List<SystemAwardItem>();
			winFifthConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 2));
			winFifthConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line, 2));
			winFifthConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
			_awardsConf.Add(winFifthConf);

			List<SystemAwardItem> winSixthConf= new List<SystemAwardItem>();
			winSixthConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 2));
			winSixthConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line, 2));
			winSixthConf.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 2));
			_awardsConf.Add(winSixthConf);

            _isInited = true;
        }
    }

    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        UpdateMapCar();
    }

    public override bool GetIsShowAwardsInLevel()
    {
        // Uses the in-level status and the pre-level streak, because OnLevelStart has already
        // zeroed the stored count. For example, entering a level with a streak of 2 shows the
        // tier-2 awards even though the model holds 0.
        ActivityStatus status = GetActivityStatusInLevel();
        return (ActivityStatus.Started == status 
            && _userModel.isOpenCutsceneFinished
            && IsResReady
            && GetStreakCount(true) > 0
            && null != GameManager.Instance.CurrLevelStatus
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel());
    }

    public override bool GetIsCanShowMapEntry()
    {
        ActivityStatus status = GetActivityStatus();
        return ((ActivityStatus.Started == status) && _userModel.isOpenCutsceneFinished && IsResReady);
    }

    public override bool GetIsCanShowLvBtnDeco()
    {
        ActivityStatus status = GetActivityStatus();
        // Unlike GetIsShowAwardsInLevel, this reads the stored count, which is 0 while a level is
        // running.
        return ((ActivityStatus.Started == status)
            && _userModel.isOpenCutsceneFinished
            && IsResReady
            && _userModel.streakCount > 0);
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override void SetUserModelData(MTJSONObject data, long serverTime)
    {
        // The base class applies the data first, so the refreshes below read the new model; once
        // the activity is closed, nothing is refreshed here.
        base.SetUserModelData(data, serverTime);
        if (!_userModel.isClosed)
        {
            UpdateBtnStatus();
            UpdateMapCar();
        }
    }

    private void UpdateBtnStatus()
    {
        if (null != LuckyStreakActivityEntry.Instance)
        {
            // A first win from zero flips the entry from the empty state to the counting state.
            // With a count of 0 before and 1 now, UpdateView gets true; with 2 before and 3 now,
            // it gets false.
            if (_streakCountBeforeLevel == 0 && _userModel.streakCount > 0)
            {
                LuckyStreakActivityEntry.Instance.UpdateView(true);
            }
            else
            {
                LuckyStreakActivityEntry.Instance.UpdateView(false);
            }
            // Animates only a real increase in this session. A value of -1 before (no level played
            // yet) never animates, and a loss leaves the count at 0, below the earlier value.
            LuckyStreakActivityEntry.Instance.ShowStreakCount(_streakCountBeforeLevel >= 0 && _userModel.streakCount > _streakCountBeforeLevel);
        }
        UpdateLvBtnDecoStatus();
    }

    public override void UpdateLvBtnDecoStatus()
    {
        if (null != LuckyStreakActivityLvBtnDeco.Instance)
        {
            LuckyStreakActivityLvBtnDeco.Instance.UpdateView();
        }
    }

    public override void OnEnteredMapScene()
    {
        base.OnEnteredMapScene();
        UpdateMapCar();
    }

    protected override void OnABDownloadComplete()
    {
        base.OnABDownloadComplete();
        UpdateBtnStatus();
        UpdateMapCar();
    }

    private void UpdateMapCar()
    {
        if (!GameManager.Instance.IsActiveMapScene())
        {
            return;
        }

        ActivityStatus status = GetActivityStatus();
        // Keeps the carriage alive after closure until the closing cutscene has been played on it.
        if ((ActivityStatus.Started == status) || (_userModel.isClosed && !_userModel.isCloseCutsceneFinished))
        {
            //create car
            if (null == _mapCar && IsResReady)
            {
                // Loaded only when resources are ready; if the asset fails to load, the carriage
                // stays null and the next call tries again.
                GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(MAP_CAR_PREFAB, null);
                if (null != prefab)
                {
                    GameObject mapCarGO = GameObject.Instantiate(prefab);
                    mapCarGO.name = "DailyEventLuckyStreak_Map";
                    // Survives scene loads, so the else branch below has to destroy it explicitly.
                    UnityEngine.Object.DontDestroyOnLoad(mapCarGO);
                    _mapCar = mapCarGO.GetComponent<LuckyStreakCarriage>();
                    EventTriggerListener.Get(mapCarGO).onClick += OnMapCarClicked;
                }
            }

            //set car
            if (null != _mapCar)
            {
				// Position and sort order per map; any map other than House or Island keeps the
				// previous placement.
				if (MapType.House == GameManager.Instance.User.CurrentMap)
				{
                    _mapCar.transform.localPosition = new Vector3(-60.79f, -1f, 3.29f);
                    _mapCar.spine.transform.localPosition = new Vector3(0.18f, 1.8f, 1.6f);
					_mapCar.spine.GetComponent<MeshRenderer>().sortingOrder = 2815;
					_mapCar.spine1.GetComponent<MeshRenderer>().sortingOrder = 2815;
				}
                else if (MapType.Island == GameManager.Instance.User.CurrentMap)
                {
                    _mapCar.transform.localPosition = new Vector3(-5.333f, 0f, -249.96f);
                    _mapCar.spine.transform.localPosition = new Vector3(0.18f, 1.8f, 0f);
                    _mapCar.spine.GetComponent<MeshRenderer>().sortingOrder = 3715;
                    _mapCar.spine1.GetComponent<MeshRenderer>().sortingOrder = 3715;
                }

                if (HopEnvController.Current != null)
                {
                    HopEnvStatus envStatus = HopEnvController.Current.Status;
                    // Hidden while visiting; otherwise shown only once the opening cutscene has
                    // been triggered, so the carriage doesn't appear before its intro.
                    if (HopEnvStatus.Visit == envStatus)
                    {
                        _mapCar.gameObject.SetActive(false);
                    }
                    else
                    {
                        _mapCar.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
                    }
                }
            }
        }
        else//services all shutdown, destory car.
        {
            // Waits until the closing cutscene is marked finished and no cutscene is playing, so
            // the UpdateMapCar call in the finish handler is the one that removes the carriage.
            if (null != _mapCar && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene)
            {
                GameObject.DestroyImmediate(_mapCar.gameObject, true);
                _mapCar = null;
            }
        }
    }

    public override bool CheckMapSceneAutoShow(MapType mapType)
    {
        // The opening cutscene takes priority; true is returned only when one of the two cutscenes
        // was started.
        if (MapType.House == mapType || MapType.Island == mapType)
        {
            if (CheckStartCutscenePlay())
            {
                return true;
            }

            return CheckCloseCutscenePlay();
        }

        return false;
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        if (MapType.House == mapType || MapType.Island == mapType)
        {
            UpdateBtnStatus();
        }
    }

    private bool CheckStartCutscenePlay()
    {
        // Needs the carriage already built by UpdateMapCar and time left on the activity; the
        // playing flag blocks re-entry until OnCutsceneFinished clears it.
        if (IsResReady && null != _mapCar
            && !_userModel.isOpenCutsceneFinished
            && !_isPlayingCutScene
            && _userModel.timeLeft > 0)
        {
            _isPlayingCutScene = true;
            // Marked as triggered before play, so UpdateMapCar keeps the carriage visible during
            // and after the intro.
            _userModel.isOpenCutsceneTriggered = true;
            _mapCar.gameObject.SetActive(true);
			// The handler is registered for each play and removed in OnCutsceneFinished.
			EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            if (MapType.House == GameManager.Instance.User.CurrentMap)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_HOUSE), CutsceneStartType.Event, true);
            }
            else if (MapType.Island == GameManager.Instance.User.CurrentMap)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_ISLAND), CutsceneStartType.Event, true);
            }
            Tracker.Instance.TrackOpenLS(GetConfig().Id.ToString());
            CheckUnlockCharacters();

            return true;
        } 
        return false;
    }

    private bool CheckCloseCutscenePlay()
    {
        if (IsResReady && null != _mapCar
            && _userModel.isClosed
            && !_isPlayingCutScene
            && !_userModel.isCloseCutsceneFinished)
        {
            _isPlayingCutScene = true;
            // The finished flag is set as soon as the closing cutscene starts, so it is attempted
            // at most once. UpdateMapCar still won't destroy the carriage while _isPlayingCutScene
            // is true.
            _userModel.isCloseCutsceneFinished = true;
            EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            if (MapType.House == GameManager.Instance.User.CurrentMap)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_HOUSE), CutsceneStartType.Event, true);
            }
            else if (MapType.Island == GameManager.Instance.User.CurrentMap)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_ISLAND), CutsceneStartType.Event, true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only cutscenes whose names match this activity's bare names are handled; any other cutscene
    /// is ignored, and the handler stays registered.
    /// </summary>
    private void OnCutsceneFinished(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
	{
        if (cutscene.name == _CUTSCENE_START_HOUSE
            || cutscene.name == _CUTSCENE_START_ISLAND) // _CUTSCENE_START_HOUSE 相当于 _CUTSCENE_START_ISLAND
        {
            _mapCar.PlayStillAnim();
            EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isOpenCutsceneFinished = true;
            _isPlayingCutScene = false;
            UpdateBtnStatus();
            // Opens the main UI automatically, with source "0", unless the status equals the
            // enum's default value.
            if (default(ActivityStatus) != GetActivityStatus())
			{
                PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("0");
                Tracker.Instance.TrackLSPanel("0", "0", GetConfig().Id.ToString());
            }
			_mapCar.PlayStillAnim();
			// Broadcasts the activity type so that listeners learn the opening cutscene has ended.
			EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
        }
        else if (cutscene.name == _CUTSCENE_CLOSE_HOUSE
            || cutscene.name == _CUTSCENE_CLOSE_ISLAND) // _CUTSCENE_CLOSE_HOUSE 相当于 _CUTSCENE_CLOSE_ISLAND
        {
            EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            // The flag is cleared before UpdateMapCar so that its else branch can destroy the
            // carriage once the activity is no longer started.
            _isPlayingCutScene = false;
            UpdateBtnStatus();
            UpdateMapCar();
        }
    }

    public override void OnLevelStart()
    {
        if (GetActivityStatus() == ActivityStatus.Started 
            && _userModel.isOpenCutsceneFinished 
            && null != GameManager.Instance.CurrLevelStatus 
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            // The stored streak stays zeroed for the whole level, so leaving or losing without
            // OnLevelWin ends the streak. The earlier value survives in lastStreakCount and
            // _streakCountBeforeLevel. For example, a streak of 3 becomes 4 on a win and stays 0
            // otherwise.
            _userModel.lastStreakCount = _userModel.streakCount;
            _streakCountBeforeLevel = _userModel.streakCount;
            _userModel.streakCount = 0;
        }
    }

    public override void OnLevelWin()
    {
        if (GetActivityStatus() == ActivityStatus.Started 
            && _userModel.isOpenCutsceneFinished 
            && null != GameManager.Instance.CurrLevelStatus 
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            _needShowLevelRewardUI = true;
            // Rebuilt from the local copy rather than from the model, which is 0 at this point;
            // for example, 5 before the level gives 6.
            _userModel.streakCount = _streakCountBeforeLevel + 1;
            // The reported value is capped, so a streak of 8 is tracked as 6.
            Tracker.Instance.TrackGotLSRewards(Mathf.Min(_userModel.streakCount, MAX_STREAK_COUNT).ToString(), GetConfig().Id.ToString());
        }
    }

    public override void OnLevelLeaveWithoutMove()
    {
        if (GetActivityStatus() == ActivityStatus.Started 
            && _userModel.isOpenCutsceneFinished 
            && null != GameManager.Instance.CurrLevelStatus 
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
        }
    }

    public override bool ShowLevelReward()
    {
        // One-shot: it returns true once for each qualifying win, then false until the next one.
        if (_needShowLevelRewardUI)
        {
            _needShowLevelRewardUI = false;
            return true;
        } 
        return false;
    }

    public override void Close(bool byServer)
    {
        if (!_userModel.isClosed)
        {
            // A close request is ignored while resources are missing after the opening cutscene
            // has been triggered; the closing cutscene also requires IsResReady.
            if (IsResReady || (false == _userModel.isOpenCutsceneTriggered))
            {
                base.Close(byServer);
                // Clearing _isInited lets a later Init register the event and rebuild the tiers
                // again.
                _isInited = false;
                EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
                UpdateBtnStatus();
                UpdateMapCar();
            }
        }
    }

    private void OnMapCarClicked(GameObject go)
    {
        // Clicks are ignored while a cutscene plays or the map is paused.
        if (_isPlayingCutScene || MapManager.Current.IsPause())
        {
            return;
        }
        _mapCar.PlayClickAnim(null);
        ShowMainUIViaCarClick();
    }

    private void ShowMainUIViaCarClick()
    {
        // "2" marks the carriage as the source; the entry button uses "1" and the popup after the
        // intro uses "0".
        PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("2");
        Tracker.Instance.TrackLSPanel("0", "2", GetConfig().Id.ToString());
    }

	public List<SystemAwardItem> GetAwards(bool isPlayingLevel)
    {
		// Walks the tiers from the highest down and returns the first one whose index is at most
		// the streak, so the result is capped at the last tier. A streak of 9 gets tier 6, a
		// streak of 0 gets the empty tier 0, and the pre-level -1 gives null. Before Init the list
		// is empty and the result is also null.
		int streakCount = GetStreakCount(isPlayingLevel);
		for (int i = _awardsConf.Count - 1; i >= 0; i --)
		{
			if (streakCount >= i)
			{
				return _awardsConf[i];
			}
		}

		return null;
    }

    public int GetStreakCount(bool isPlayingLevel)
    {
        // During a level the stored count is zeroed, so the pre-level copy is the one that carries
        // the streak.
        if (isPlayingLevel)
        {
            return _streakCountBeforeLevel;
        }
        return _userModel.streakCount;
    }

    public override bool IsEntryPlayingAnim()
    {
        if (LuckyStreakActivityEntry.Instance != null)
        {
            return LuckyStreakActivityEntry.Instance.isPlayingAnim;
        }
        return false;
    }

    public override void Kill()
    {
        // Same teardown as Close, but with no condition on resources.
        if (!_userModel.isClosed)
        {
            base.Kill();
            _isInited = false;
            EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            UpdateBtnStatus();
            UpdateMapCar();
        }
    }
}
