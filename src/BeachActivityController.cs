/*
 * Runs a three-stage beach party activity: it registers map-switch and sandcastle events, counts
 * shovels (energy) and wins per stage, pays stage awards, and picks which cutscene or popup to
 * show when a map scene opens. The level hooks OnLevelStart, OnLevelWin and
 * OnLevelLeaveWithoutMove share _winCountBeforeLevel, _energyLeftBeforeLevel and _lastLevelRes. A
 * shovel, and on the last shovel the stage progress, is taken at level start and restored on a win
 * or a move-less leave. On map entry, CheckMapSceneAutoShow tries cutscenes, the level-result
 * animation, the gift view and the closing flow in a fixed order, stopping at the first that
 * shows. Cutscenes play one at a time: each checker registers OnCutsceneFinished and sets
 * _isPlayingCutScene, which the finish handler clears.
 */
using System.Collections.Generic;
using UnityEngine;
using MTUnity;
using MTUnity.Utils;
using CinemaDirector;
using Spine.Unity;

/// <summary>
/// 海滩派对活动
/// </summary>
public class BeachActivityController : ActivityController
{
    #region Consts

    /// <summary>
    /// Raised from Refresh once the recovery wait has run out and the shovels have been refilled.
    /// </summary>
    public const string EVT_CHANCE_RECOVERED = "BeachActivityController.EVT_CHANCE_RECOVERED";
    /// <summary>
    /// The rest of the code treats period 2 as the last stage, so periods run 0, 1 and 2.
    /// </summary>
    public const int PERIOD_AMOUNT = 3;
    /// <summary>
    /// 满体力/铲子
    /// </summary>
    public const int MAX_ENERGY_COUNT = 3;
    public const string CHANCE_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_BuyShovel.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_RuleIntro.prefab";
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/Beachparty_MainPanel.prefab";
    public const string STATUS_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_StatusBox.prefab";
    /// <summary>
    /// Instantiated into the HUD holder by OnReadyToEnterMapScene when no BeachActivityMapUI
    /// instance exists yet.
    /// </summary>
    public const string MAP_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/MapUIBeachParty_Normal.prefab";
    public const string SUMMER_PROMPT_QUIT_LEVEL_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ShovelReduce.prefab";
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachPartyEntryIcon.prefab";
    /// <summary>
    /// Loaded by GotoActivityMap and swapped in for the normal energy display while the player is
    /// on the beach map.
    /// </summary>
    public const string ENERGY_PROP_VIEW_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ShovelInfo.prefab";
    /// <summary>
    /// Spine treasure box built by ShowOpenGiftView, whose skin is picked by the current stage.
    /// </summary>
    public const string TREASURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_TreasureBox.prefab";
    public const string SKIN_ITEM_SHADOW_IMG = "Assets/Art/AbResources/Activity/BeachPartyEvent/{0}Shadow.png";
    /// <summary>
    /// Handlers for these event names are registered in Init and removed in Close and Kill; firing
    /// them runs EnteryBeachMap, LeaveBeachMap or OnSandCastleClicked.
    /// </summary>
    public const string ENTERY_ACTIVITY_MAP = "EnteryBeachActivityMap";
    public const string LEAVE_ACTIVITY_MAP = "LeaveBeachActivityMap";
    public const string ON_SANDCASTLE_CLICK_EVENT = "On_Sandcastle_Click";
    public const string ENERGY_COUNT_PROP_KEY = "BeachActivity.energyCount";
    /// <summary>
    /// Model key under which Refresh publishes the remaining recovery seconds while the shovels are
    /// at zero.
    /// </summary>
    public const string ENERGY_RECOVER_SEC_PROP_KEY = "BeachActivity.energyRrecoverSec";
    /// <summary>
    /// Format string whose {0} is filled with one of the cutscene names below; OnCutsceneFinished
    /// matches the finished cutscene's name against those same names.
    /// </summary>
    public const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/{0}.prefab";

    /// <summary>
    /// The opening and closing cutscenes each come in a House variant and an Island variant, chosen
    /// by the user's current map.
    /// </summary>
    private const string _CUTSCENE_START_HOUSE = "E_Seasonal_Summer_Intro";
    private const string _CUTSCENE_START_ISLAND = "E_Seasonal_Summer_Intro_Island";
    private const string _CUTSCENE_CLOSE_HOUSE = "E_Seasonal_Summer_End";
    private const string _CUTSCENE_CLOSE_ISLAND = "E_Seasonal_Summer_End_Island";
    /// <summary>
    /// Played on first entry to the beach map. The stage cutscenes come in pairs: the plain one
    /// plays after a stage's last level is won, and the _2 one plays once the next stage starts at
    /// winCount 0 or the activity is completed.
    /// </summary>
    private const string _CUTSCENE_START_ACTIVITY_MAP = "E_Seasonal_Summer_Stage1_Intro";
    private const string _CUTSCENE_STAGE_1_COMPLETE = "E_Seasonal_Summer_Stage1_Complete";
    private const string _CUTSCENE_STAGE_1_COMPLETE_2 = "E_Seasonal_Summer_Stage1_Complete_2";
    private const string _CUTSCENE_STAGE_2_COMPLETE = "E_Seasonal_Summer_Stage2_Complete";
    private const string _CUTSCENE_STAGE_2_COMPLETE_2 = "E_Seasonal_Summer_Stage2_Complete_2";
    private const string _CUTSCENE_STAGE_3_COMPLETE = "E_Seasonal_Summer_Stage3_Complete";
    private const string _CUTSCENE_STAGE_3_COMPLETE_2 = "E_Seasonal_Summer_Stage3_Complete_2";
    #endregion

    #region Members
    /// <summary>
    /// Lets Init register the three event handlers only once; Close and Kill clear it.
    /// </summary>
    private bool _isInited = false;
    /// <summary>
    /// Set by OnLevelWin for a beach level and consumed once by ShowLevelReward.
    /// </summary>
    private bool _needShowLevelRewardUI = false;
    /// <summary>
    /// True from the moment a checker starts a cutscene until OnCutsceneFinished sees it end; every
    /// cutscene checker refuses to start while it is set.
    /// </summary>
    private bool _isPlayingCutScene = false;
    /// <summary>
    /// Delay infos returned by the property views when awards are granted; they are handed to the
    /// gift view and released by ClearDelayInfos.
    /// </summary>
    private PropertyViewDelayInfo<int> _currGoldDelayInfo = null;
    private PropertyViewDelayInfo<EnergyStruct> _currEnergyDelayInfo = null;

    /// <summary>
    /// Awards of the stage just finished. Non-null together with _hasGotAwardsCache true means the
    /// awards were granted but the gift view has not yet closed; OnGotAwards clears it.
    /// </summary>
    private List<SystemAwardItem> _awardsCache = null;
    private bool _hasGotAwardsCache = false;

    /// <summary>
    /// Cleared each time the beach map is about to be entered, so CheckLevelResCutscenePlay runs
    /// once per entry.
    /// </summary>
    private bool _isCheckedLevelResCutscene = false;

    #region before level ended, data
    /// <summary>
    /// Snapshots taken in OnLevelStart; -1 means no beach level is in progress.
    /// </summary>
    private int _winCountBeforeLevel = -1;
    private int _energyLeftBeforeLevel = -1;       
    #endregion
    /// <summary>
    /// Result of the last beach level: -1 after entering the map from elsewhere, 2 from level start
    /// until a result arrives (so a loss stays 2), 1 after a win, and 0 after leaving without a
    /// move.
    /// </summary>
    private int _lastLevelRes = -1;
    /// <summary>
    /// 是否可以自动弹界面
    /// </summary>
    private bool _isCanAutoShowMainUI = true;
    /// <summary>
    /// Beach-only shovel display, created by GotoActivityMap and destroyed by GotoHomeMap.
    /// </summary>
    private BeachActivityEnergyPropertyView _energyPropView = null;
    /// <summary>
    /// Persistent progress: period (stage 0 to 2), winCount within the stage, energyLeft, the
    /// cutscene flags and the timers.
    /// </summary>
    private BeachActivityUserModel _userModel = new BeachActivityUserModel();
    /// <summary>
    /// 结束弹出提示之后，还能玩一定时间
    /// </summary>
    private float _leaveBeachAfterTimeUpCDSec = 0f;

    /// <summary>
    /// The first time-up pass on the beach map shows the close alert and sets this; the next pass
    /// leaves the map.
    /// </summary>
    private bool _isCloseAlerted = false;
    #endregion

    #region ActivityController
    public BeachActivityController():base()
    {
        
    }
    /// <summary>
    /// 是否显示关卡装饰，有的话自行对应在GetLvBtnDecoImgPath()
    /// </summary>
    public override bool HasLvBtnDeco
    {
        get
        {
            return false;
        }
    }
    /// <summary>
    /// After the bundles from GetABNames finish downloading, the entry button is refreshed so it
    /// reflects the new download state.
    /// </summary>
    protected override void OnABDownloadComplete()
    {
        base.OnABDownloadComplete();
        UpdateBtnStatus();
    }

    /// <summary>
    /// Can be called repeatedly; the _isInited flag keeps handlers from being registered twice.
    /// </summary>
    public override void Init()
    {
        if (!_isInited)
        {
            EventManager.RegisterEvent(ENTERY_ACTIVITY_MAP, EnteryBeachMap);
            EventManager.RegisterEvent(LEAVE_ACTIVITY_MAP, LeaveBeachMap);
            EventManager.RegisterEvent(ON_SANDCASTLE_CLICK_EVENT, OnSandCastleClicked);
            _isInited = true;
        }
    }

    /// <summary>
    /// True only when the in-level status reports Started, the opening cutscene has finished,
    /// resources are ready and the current level is a beach level.
    /// </summary>
    public override bool GetIsShowAwardsInLevel()
    {
        ActivityStatus activityStatus = GetActivityStatusInLevel();
        //海滩派对活动
        if (activityStatus == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady
            && Singleton<GameManager>.Instance.CurrLevelStatus != null
            && Singleton<GameManager>.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike the in-level check, this also accepts a Completed activity, so the map entry stays
    /// visible after the last stage.
    /// </summary>
    public override bool GetIsCanShowMapEntry()
    {
        ActivityStatus activityStatus = GetActivityStatus();
        if ((activityStatus == ActivityStatus.Started || activityStatus == ActivityStatus.Completed)
            && _userModel.isOpenCutsceneFinished && IsResReady)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 以方便配置表里做一些配置引用用
    /// </summary>
    /// <returns></returns>
    public override string GetActivityName()
    {
        return "海滩派对活动";
    }

    /// <summary>
    /// Bundles and videos the activity needs; the declared array size must match the eight entries.
    /// </summary>
    public override string[] GetABNames()
    {
        return new string[8] {
            "beachpartyevent.ab",
            "beachpartyprefab.ab",
            "env_beachparty_default.ab",
            "c10_model.ab",
            "c16_model.ab",
            "cottoncandy.mp4",
            "redcarpet.mp4",
            "umbrella.mp4"};
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Summer_Event_A;
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    /// <summary>
    /// After server data arrives, any stage left finished but unpaid is settled before the button
    /// refresh.
    /// </summary>
    public override void SetUserModelData(MTJSONObject data, long serverTime)
    {
        base.SetUserModelData(data, serverTime);
        CheckReissueAwards();
        UpdateBtnStatus();
    }

    /// <summary>
    /// Acts only when entering the beach map. Creates the map UI on first use, then lays it out for
    /// the current stage.
    /// </summary>
    public override void OnReadyToEnterMapScene()
    {
        //地图ui
        if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
        {
            if (BeachActivityMapUI.Instance == null)
            {
                Singleton<UIManager>.Instance.AddToHolder(UIHolderType.HUD,
                AssetUtility.InstantiatePrefab(MAP_UI_PREFAB).transform, false);
            }
            BeachActivityMapUI.Instance.OnEnterBeachActivity();

            // After a win the map is laid out one level behind (winCount - 1), so
            // OnEnteredMapScene can animate the step forward through OnLevelWin.
            if (_lastLevelRes == 1)
            {
                BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount - 1);
                // The group's level status moves on to the level won next.
                Singleton<ActivityManager>.Instance.GetLevelStatus(LevelGroupType.BeachActivity).Reset(GetLevelId());
            }
            else if (_lastLevelRes == 2)
            {
                // A loss on the last shovel zeroed winCount in OnLevelStart, so the level status
                // is moved back to the first level of the stage.
                if (_userModel.energyLeft == 0)
                {
                    LevelStatus levelStatus = Singleton<ActivityManager>.Instance.GetLevelStatus(LevelGroupType.BeachActivity);
                    if (levelStatus != null)
                    {
                        levelStatus.Reset(GetLevelId());
                    }
                }
                BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }
            else
            {
                BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }
            // Blocks the once-a-day main UI popup from here on; OnUserLogin turns it back on when
            // the login is not on the beach map.
            _isCanAutoShowMainUI = false;

            // Lets CheckLevelResCutscenePlay run once for this entry.
            _isCheckedLevelResCutscene = false;
        }
    }

    public override void OnEnteredMapScene()
    {            
        base.OnEnteredMapScene();

        // Releases gold and energy delay infos left over from an earlier gift view, so the
        // property views show their real values.
        ClearDelayInfos();

        UpdateBtnStatus();
        
        //海滩派对
        if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
        {
            //上一次关卡成功的话
            if (_lastLevelRes == 1)
            {
                // Plays the forward step on the map, which OnReadyToEnterMapScene laid out one
                // level behind.
                BeachActivityMapUI.Instance.OnLevelWin();
            }
            
            //跟踪
            Tracker.Instance.TrackEnterBeachMap((_lastLevelRes == -1)? "0": "1");
        }        
    }

    protected override void UpdateStatus()
    {
        base.UpdateStatus();

        if (GetActivityStatus() == ActivityStatus.Started)
        {
            //游戏一运行就塞进去LevelStatus，这样UserUIChecker(cutscene需要这个UserUIChecker check)才能正常训练读到正确的level
            Singleton<ActivityManager>.Instance.AddLevelStatus(LevelGroupType.BeachActivity, GetLevelId());
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Drops both held-back displays; when UserInfo.Current is null the references are kept.
    /// </summary>
    private void ClearDelayInfos()
    {
        if (UserInfo.Current != null)
        {
            if (_currGoldDelayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(_currGoldDelayInfo);
                _currGoldDelayInfo = null;
            }
            if (_currEnergyDelayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
                _currEnergyDelayInfo = null;
            }
        }
    }
    /// <summary>
    /// Refreshes the map entry icon if one exists, then the level-button decoration, which does
    /// nothing here.
    /// </summary>
    private void UpdateBtnStatus()
    {
        if (BeachActivityEntry.Instance != null)
        {
            BeachActivityEntry.Instance.UpdateView();
        }
        UpdateLvBtnDecoStatus();
    }

    public override void UpdateLvBtnDecoStatus()
    {
    }
    #region Functions of CutScene

    /// <summary>
    /// Runs for every level start. It first settles any finished stage, then, for beach levels
    /// only, takes one shovel up front.
    /// </summary>
    public override void OnLevelStart()
    {
        CheckReissueAwards();
        if (Singleton<GameManager>.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            // The snapshots let OnLevelWin and OnLevelLeaveWithoutMove undo the up-front
            // deduction; a loss keeps it.
            _userModel.lastWinCount = _userModel.winCount;
            _winCountBeforeLevel = _userModel.winCount;
            _energyLeftBeforeLevel = _userModel.energyLeft;
            _userModel.energyLeft--;
            // Spending the last shovel counts the stage as lost in advance: progress resets and
            // the recovery timer starts from the last refresh time. Example: energyLeft 1 and
            // winCount 2 become 0 and 0; a win then restores 3 wins and 1 shovel.
            if (_userModel.energyLeft == 0)
            {
                _userModel.winCount = 0;
                _userModel.energyRecoverStartTime = _userModel.lastRefreshTime;
            }

            //第一次开始期挑战，体力没有被用过
            if (_winCountBeforeLevel == 0 && _energyLeftBeforeLevel == MAX_ENERGY_COUNT)
            {
                // Tracked only for a fresh attempt at a stage: no wins yet and a full set of
                // shovels.
                Tracker.Instance.TrackBeachChallenge(GetLevelId(), (_userModel.period + 1).ToString());  
            }
            // Stays 2 unless a win or a move-less leave overwrites it, so a loss is read as 2
            // later.
            _lastLevelRes = 2;
        }
    }

    /// <summary>
    /// A win gives the shovel back and counts the level. When the count reaches the stage size, the
    /// stage awards are granted at once; the gift view is shown later from the map.
    /// </summary>
    public override void OnLevelWin()
    {
        if (Singleton<GameManager>.Instance.CurrLevelStatus != null && Singleton<GameManager>.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            _needShowLevelRewardUI = true;
            // Counts from the snapshot rather than the live value, because OnLevelStart may have
            // zeroed winCount.
            _userModel.winCount = _winCountBeforeLevel + 1;
            _winCountBeforeLevel = -1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;
            // Example: in a stage of 5 levels, a snapshot of 4 gives 5 == 5, so the awards are
            // sent. Reaching this in stage 2 also marks the whole activity complete.
            if (_userModel.winCount == BeachActivityConfig.Current.GetLevels(_userModel.period).Count)
            {
                _awardsCache = BeachActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                SendAwards();
                if (_userModel.period == 2)
                {
                    _userModel.isCompleted = true;
                }
            }
            _lastLevelRes = 1;
        }
    }

    /// <summary>
    /// Leaving without a move restores both snapshots, so neither a shovel nor any progress is
    /// lost.
    /// </summary>
    public override void OnLevelLeaveWithoutMove()
    {
        if (Singleton<GameManager>.Instance.CurrLevelStatus != null && Singleton<GameManager>.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            _userModel.winCount = _winCountBeforeLevel;
            _winCountBeforeLevel = -1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;
            _lastLevelRes = 0;
        }
    }

    /// <summary>
    /// One-shot: returns true once per beach win, then resets.
    /// </summary>
    public override bool ShowLevelReward()
    {
        if (_needShowLevelRewardUI)
        {
            _needShowLevelRewardUI = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The time-up countdown runs on every call; energy recovery runs only when the base refresh
    /// returns true, and the return value mirrors the base.
    /// </summary>
    public override bool Refresh(float delta)
    {   
        //相应结算延时CD计时
        if (_leaveBeachAfterTimeUpCDSec > 0f)
        {
            _leaveBeachAfterTimeUpCDSec -= delta;
        }

        if (base.Refresh(delta))
        {
            //体力计时功能
            if (_userModel.energyLeft == 0 && _userModel.energyRecoverStartTime > 0)
            {
                // Seconds left = configured wait minus the time since the last shovel was spent.
                // Example: with 600 configured and lastRefreshTime 250 s past the start, 350 is
                // published; at 600 s or more the shovels refill. An energyRecoverStartTime of 0
                // means no timer is running.
                int secondsToWait = BeachActivityConfig.Current.energyRecoverSec - (int)(_userModel.lastRefreshTime - _userModel.energyRecoverStartTime);
                if (secondsToWait <= 0)
                {
                    // Zeroing the start time stops the timer until OnLevelStart spends the last
                    // shovel again.
                    _userModel.energyRecoverStartTime = 0;
                    _userModel.energyLeft = MAX_ENERGY_COUNT;

                    EventManager.ExecuteEvent(EVT_CHANCE_RECOVERED);
                    
                    //跟踪
                    Tracker.Instance.TrackBeachPartyGotEnergy(MAX_ENERGY_COUNT.ToString(), "0",(_userModel.period + 1).ToString());
                }
                else
                {
                    // Pushes the countdown to bound views under ENERGY_RECOVER_SEC_PROP_KEY.
                    ModelBinder.OnPropChanged(ENERGY_RECOVER_SEC_PROP_KEY, secondsToWait);
                }
            }

            return true;
           
        }
        return false;
    }

    /// <summary>
    /// Shows the gift view once the awards have been granted but not yet displayed; OnGotAwards
    /// clears _awardsCache, so this fires once per stage.
    /// </summary>
    private bool CheckShowOpenGiftView()
    {
        //发完奖了，进入下一期或关闭剧情动画也播了
        if (_awardsCache != null && _hasGotAwardsCache)
        {
            ShowOpenGiftView();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grants every cached award once, guarded by _hasGotAwardsCache, and records the stage as paid
    /// so CheckReissueAwards does not pay it again.
    /// </summary>
    private void SendAwards()
    {
        if (_awardsCache != null && !_hasGotAwardsCache)
        {
            foreach (SystemAwardItem item in _awardsCache)
            {
                Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.BeachPartyActivity);

                if (item.type == SysteItemType.Diamond)
                {
                    // float.MaxValue holds back the on-screen gold until the delay info is
                    // removed, so the gift view can animate the gain. Only the last delay info of
                    // each kind is kept for removal; an earlier energy one is released.
                    _currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, true);
                }
                else if (item.type == SysteItemType.Energy)
                {
                    PropertyViewDelayInfo<EnergyStruct> gotDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), true);
                    UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
                    _currEnergyDelayInfo = gotDelayInfo;
                }
                else if (item.type == SysteItemType.UnlimitEnergy)
                {
                    PropertyViewDelayInfo<EnergyStruct> gotDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), true);
                    UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
                    _currEnergyDelayInfo = gotDelayInfo;
                }
            }

            // Marks the cache as paid; CheckShowOpenGiftView relies on this flag.
            _hasGotAwardsCache = true;
            _userModel.SetGotPeriodAwards(_userModel.period);

            //Tracker
            Tracker.Instance.TrackGotBeachRewards((_userModel.period + 1).ToString());
        }
    }

    /// <summary>
    /// Builds the Spine treasure box with a skin for the current stage and zero mix durations, so
    /// the chest animations switch without blending. It then hands the box and the held-back deltas
    /// to the gift view.
    /// </summary>
    private void ShowOpenGiftView()
    {
        GameObject treasureBoxGameObj = AssetUtility.InstantiatePrefab(TREASURE_BOX_PREFAB);
        SkeletonGraphic skeletonGraphic = treasureBoxGameObj.GetComponent<SkeletonGraphic>();
        skeletonGraphic.transform.localScale = Vector3.one;
        if (_userModel.period == 0)
        {
            skeletonGraphic.Skeleton.SetSkin("bao_3");
        }
        else if (_userModel.period == 1)
        {
            skeletonGraphic.Skeleton.SetSkin("bao_2");
        }
        else if (_userModel.period == 2)
        {
            skeletonGraphic.Skeleton.SetSkin("bao_1");
        }
        skeletonGraphic.AnimationState.Data.DefaultMix = 0f;
        skeletonGraphic.AnimationState.Data.SetMix("strike", "still1", 0f);
        skeletonGraphic.AnimationState.Data.SetMix("still1", "shou", 0f);
        PopupPanelManager.Current.ShowOpenGiftView(
                new OpenGiftView.Data(_awardsCache,
               skeletonGraphic.transform, _currGoldDelayInfo, _currEnergyDelayInfo,
               null,
               //新皮肤开始播放什么动画
               string.Empty,
               //是否需要播放hideanim
               true));

        // The handler stays registered until the gift view reports a close from this activity.
        EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
    }

    /// <summary>
    /// Other reward boxes raise the same event; only a close from the beach activity ends the
    /// listen and advances the stage.
    /// </summary>
    private void OnGotAwards(RewardBoxSourceType sourceType)
    {
        if (sourceType == RewardBoxSourceType.BeachActivity)
        {
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);

            _awardsCache = null;

            // Stage 2 is the last: the cache is cleared but period stays, leaving isCompleted (set
            // in OnLevelWin) to drive the closing flow.
            if (_userModel.period == 2)
            {
                //最后一部分奖励的话则结束
            }
            else
            {
                //进入下一期
                _userModel.period++;
                // Resetting wins opens the next stage and the map is laid out again at once;
                // CheckPeriodCompleteCutscene2Play then sees period 1 or 2 with winCount 0.
                _userModel.winCount = 0;
                BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }
        }       
    }

    /// <summary>
    /// 剧情动画自动弹出的时机
    /// </summary>
    /// <returns></returns>
    public override bool CheckMapSceneAutoShow(MapType mapType)
    {
        // Tries each popup in priority order and returns true at the first one shown, so at most
        // one appears per call. On House or Island it tries the opening, then the closing
        // cutscene. On the beach map it tries the intro cutscene, the level-result animation, the
        // gift view and the second stage cutscene, then leaves when the activity is complete or
        // time is up.
        if (IsResReady)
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
            }
            else if (mapType == MapType.BeachParty)
            {
                if (CheckBeachMapIntroCutscenePlay())
                {
                    return true;
                }

                if (CheckLevelResCutscenePlay())
                {
                    return true;
                }

                if (CheckShowOpenGiftView())
                {
                    return true;
                }

                if (CheckPeriodCompleteCutscene2Play())
                {
                    return true;
                }

                // Leaving waits while _leaveBeachAfterTimeUpCDSec is still positive.
                if (_userModel.isCompleted || _userModel.timeLeft <= 0f)//活动完成或剩余时间为0
                {
                    if (_leaveBeachAfterTimeUpCDSec <= 0f)
                    {
                        //完成了所有关卡
                        if (_userModel.isCompleted == true && _userModel.isCloseCutsceneFinished == false)
                        {
                            // Completed, but the closing cutscene has not been shown: the player
                            // goes home, where the House/Island branch can play it.
                            LeaveBeachMap();//离开活动地图
                            return true;
                        }

                        //时间也结束了，那么也该关闭了
                        if (_userModel.timeLeft <= 0f)
                        {
                            // Out of time: the alert is shown on one call, and the map is left on
                            // a later one.
                            if (_isCloseAlerted)
                            {
                                LeaveBeachMap();
                            }
                            else
                            {
                                ShowCloseAlert();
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
    /// Opens the main UI at most once per day on House or Island, and only after
    /// lastAutoShowMainUITime has been set (OnCutsceneFinished sets it after the opening cutscene)
    /// and the last refresh falls on another day.
    /// </summary>
    public override bool CheckFinalMapSceneAutoShow(MapType mapType)
    {
        if (IsResReady)
        {
            if (GetActivityStatus() == ActivityStatus.Started)
            {
                if (mapType == MapType.House || mapType == MapType.Island)
                {
                    if (_isCanAutoShowMainUI)
                    {
                        if (_userModel.lastAutoShowMainUITime > 0L
                            && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime))
                        {
                            PopupPanelManager.Current.ShowBeachActivityMainUI();
                            _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                            return true;
                        }                       
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the opening cutscene once, while time remains, in the variant for the current map.
    /// isOpenCutsceneTriggered is set now; isOpenCutsceneFinished is set only when the cutscene
    /// ends.
    /// </summary>
    private bool CheckStartCutscenePlay()
    {
        if (IsResReady &&
            _userModel.isOpenCutsceneFinished == false &&
            _isPlayingCutScene == false &&
            (_userModel.timeLeft > 0d))
        {
            // OnCutsceneFinished unregisters this handler when a cutscene with a matching name
            // ends.
            EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_HOUSE), CutsceneStartType.Event, true);
            }
            else if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_ISLAND), CutsceneStartType.Event, true);
            }

            _isPlayingCutScene = true;
            _userModel.isOpenCutsceneTriggered = true;
            CheckUnlockCharacters();

            //Tracker
            Tracker.Instance.TrackOpenBeachParty();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Played on the first entry to the beach map, together with the barbecue enter animation.
    /// </summary>
    private bool CheckBeachMapIntroCutscenePlay()
    {
        if (IsResReady &&
            _userModel.isBeachSceneOpenCutsceneFinished == false &&
            _isPlayingCutScene == false)
        {
            BeachPartyActivityMapController.Current.PlayBarbecueEnterAnim(false);
            EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_ACTIVITY_MAP), CutsceneStartType.Event, true);

            _isPlayingCutScene = true;
            _userModel.isBeachSceneOpenCutsceneTriggered = true;
            _isCheckedLevelResCutscene = true;//在第一次open cutsceen播放的时候就不需要播放胜利动画了
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the first-part stage-completion cutscene and needs at least one shovel. Stages 0 and 1
    /// count as complete when winCount equals the stage size; stage 2 relies on isCompleted. Each
    /// finished flag is set when playback starts as well as when it ends.
    /// </summary>
    private bool CheckPeriodCompleteCutscenePlay()
    {
        if (IsResReady &&
           _userModel.energyLeft > 0 &&
           _isPlayingCutScene == false)
        {
            if (_userModel.period == 0 && _userModel.winCount == BeachActivityConfig.Current.GetLevels(0).Count &&
                _userModel.isP0CompleteCutsceneFinished == false)
            {
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_STAGE_1_COMPLETE), CutsceneStartType.Event, true);
                _userModel.isP0CompleteCutsceneFinished = true;
                _isPlayingCutScene = true;
                return true;
            }
            else if (_userModel.period == 1 && _userModel.winCount == BeachActivityConfig.Current.GetLevels(1).Count &&
                _userModel.isP1CompleteCutsceneFinished == false)
            {
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_STAGE_2_COMPLETE), CutsceneStartType.Event, true);
                _userModel.isP1CompleteCutsceneFinished = true;
                _isPlayingCutScene = true;
                return true;
            }
            else if (_userModel.isCompleted == true && _userModel.isP2CompleteCutsceneFinished == false)
            {
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_STAGE_3_COMPLETE), CutsceneStartType.Event, true);
                _userModel.isP2CompleteCutsceneFinished = true; 
                _isPlayingCutScene = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Second part, played after the stage has advanced (period 1 or 2 with winCount 0) or the
    /// activity is complete. CheckMapSceneAutoShow reaches it after the gift view.
    /// </summary>
    private bool CheckPeriodCompleteCutscene2Play()
    {
        if (IsResReady &&
           _userModel.energyLeft > 0 &&
           _isPlayingCutScene == false)
        {
            
            if (_userModel.period == 1 && _userModel.winCount == 0 &&
                _userModel.isP0CompleteCutscene2Finished == false)
            {
                BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(false);
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_STAGE_1_COMPLETE_2), CutsceneStartType.Event, true);
                _userModel.isP0CompleteCutscene2Finished = true;
                _isPlayingCutScene = true;
                return true;
            }
            else if (_userModel.period == 2 && _userModel.winCount == 0 &&
                _userModel.isP1CompleteCutscene2Finished == false)
            {
                BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(false);
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_STAGE_2_COMPLETE_2), CutsceneStartType.Event, true);
                _userModel.isP1CompleteCutscene2Finished = true;
                _isPlayingCutScene = true;
                return true;
            }
            else if (_userModel.isCompleted == true && _userModel.isP2CompleteCutscene2Finished == false)
            {
                BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(false);
                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_STAGE_3_COMPLETE_2), CutsceneStartType.Event, true);
                _userModel.isP2CompleteCutscene2Finished = true;
                _isPlayingCutScene = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the closing cutscene once the activity is completed or closed. Its finished flag is
    /// set immediately, which also stops CheckMapSceneAutoShow from sending the player home again.
    /// </summary>
    private bool CheckCloseCutscenePlay()
    {
        if (IsResReady &&
            (_userModel.isCompleted == true || _userModel.isClosed == true)
            && _userModel.isCloseCutsceneFinished == false 
            && _isPlayingCutScene == false)
        {
            EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_HOUSE), CutsceneStartType.Event, true);
            }
            else if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
            {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_ISLAND), CutsceneStartType.Event, true);
            }

            _userModel.isCloseCutsceneFinished = true;
            _isPlayingCutScene = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Matches on the cutscene name, which must equal the constant used to build the path; a name
    /// that matches nothing changes nothing.
    /// </summary>
    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
    {
        if (cutscene.name == _CUTSCENE_START_HOUSE || cutscene.name == _CUTSCENE_START_ISLAND)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

            _userModel.isOpenCutsceneFinished = true;
            _isPlayingCutScene = false;
            UpdateBtnStatus();
            // After the opening cutscene the main UI opens, and its timestamp seeds the
            // once-per-day check.
            PopupPanelManager.Current.ShowBeachActivityMainUI();
            _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
            // Tells listeners that this activity's start cutscene is done.
            EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
        }
        else if (cutscene.name == _CUTSCENE_CLOSE_HOUSE || cutscene.name == _CUTSCENE_CLOSE_ISLAND)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

            _isPlayingCutScene = false;
            UpdateBtnStatus();
        }
        else if (cutscene.name == _CUTSCENE_START_ACTIVITY_MAP)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isBeachSceneOpenCutsceneFinished = true;
            _isPlayingCutScene = false;
        }
        else if (cutscene.name == _CUTSCENE_STAGE_1_COMPLETE)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);           
            _userModel.isP0CompleteCutsceneFinished = true;
            _isPlayingCutScene = false;
        }
        else if (cutscene.name == _CUTSCENE_STAGE_1_COMPLETE_2)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isP0CompleteCutscene2Finished = true;
            _isPlayingCutScene = false;
        }
        else if (cutscene.name == _CUTSCENE_STAGE_2_COMPLETE)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isP1CompleteCutsceneFinished = true;
            _isPlayingCutScene = false;
        }
        else if (cutscene.name == _CUTSCENE_STAGE_2_COMPLETE_2)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isP1CompleteCutscene2Finished = true;
            _isPlayingCutScene = false;
        }
        else if (cutscene.name == _CUTSCENE_STAGE_3_COMPLETE)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isP2CompleteCutsceneFinished = true;
            _isPlayingCutScene = false;
        }
        else if (cutscene.name == _CUTSCENE_STAGE_3_COMPLETE_2)
        {
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isP2CompleteCutscene2Finished = true;
            _isPlayingCutScene = false;
        }
    }

    /// <summary>
    /// Wins across the whole activity: the current stage's wins plus the full size of each earlier
    /// stage. Example: stages of 5 and 6 levels, period 2, winCount 3 gives 14.
    /// </summary>
    public int GetTotalWinCount()
    {
        int totalWinCount = _userModel.winCount;
        for (int i = 0; i < _userModel.period; i++)
        {
            totalWinCount += BeachActivityConfig.Current.GetLevels(i).Count; 
        }
        return totalWinCount;
    }

    //检查关卡是否胜利失败，播放对应动画
    private bool CheckLevelResCutscenePlay()
    {
        // Runs once per map entry. It idles the barbecue, then plays a win or loss animation keyed
        // on the overall level index. Example: stage 0 has 5 levels, period 1, winCount 2 gives
        // totalWinCount 7, so the applause plays for index 6, the level just won.
        if (IsResReady && _isCheckedLevelResCutscene == false)
        {
            BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(true);

            int totalWinCount = _userModel.winCount;//已胜利的次数
            // -1 when no level was played; it is only read on the loss path, where OnLevelStart
            // has set it.
            int totalWinCountBeforeLevel = _winCountBeforeLevel;//关卡开始前的胜利次数
            for (int i = 0; i < _userModel.period; i++)
            {
                totalWinCount += BeachActivityConfig.Current.GetLevels(i).Count;
                totalWinCountBeforeLevel += BeachActivityConfig.Current.GetLevels(i).Count; 
            }

            if (_lastLevelRes == 1)//胜利的话
            {
                if (_userModel.winCount == BeachActivityConfig.Current.GetLevels(_userModel.period).Count)//当期胜利，弹奖励前动画
                {
                    CheckPeriodCompleteCutscenePlay();//当期胜利特殊动画
                }
                else//播放地图挑战动画
                {
                    // The returned index is stored so the next applause can continue from it.
                    _userModel.lastLevelWinCutsceneIndex = BeachPartyActivityMapController.Current.
                        PLayApplauseCutScene(totalWinCount - 1, _userModel.lastLevelWinCutsceneIndex);
                }
            }
            else if (_lastLevelRes == 2)//失败的话
            {
                // Only a loss that used the last shovel shows the broken animation, at the
                // position progress held before the level.
                if (_userModel.energyLeft == 0)//已经扣完体力
                {
                    BeachPartyActivityMapController.Current.PlayBrokeCutScene(totalWinCountBeforeLevel);
                }
            }

            // Returns true even when nothing played, which stops the rest of the chain for this
            // call.
            _isCheckedLevelResCutscene = true;
            return true;
        }

        return false; 
    }

    #endregion

    /// <summary>
    /// Does nothing outside an active map scene. Otherwise it closes the base, hides any open
    /// activity panels and drops the event handlers, so Init can register them again.
    /// </summary>
    public override void Close(bool byServer)
    {
        if (Singleton<GameManager>.Instance == null || !Singleton<GameManager>.Instance.IsActiveMapScene())
        {
            return;
        }
        
        base.Close(byServer);

        if (!UIBoxOverlay.HasBox())
        {
            if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
            {
                // With no box overlay on the beach map, the leave countdown is cleared so
                // CheckMapSceneAutoShow can send the player home.
                _leaveBeachAfterTimeUpCDSec = 0f; 
            }
        }
        else
        {
            if (BeachActivityBuyEnergyUI.instance != null && BeachActivityBuyEnergyUI.instance.gameObject.activeInHierarchy)
            {
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(BeachActivityBuyEnergyUI.instance);
            }
            if (BeachActivityIntroUI.instance != null && BeachActivityIntroUI.instance.gameObject.activeInHierarchy)
            {
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(BeachActivityIntroUI.instance);
            }
            if (BeachActivityMainUI.instance != null && BeachActivityMainUI.instance.gameObject.activeInHierarchy)
            {
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(BeachActivityMainUI.instance);
            }
            if (BeachActivityStatusUI.instance != null && BeachActivityStatusUI.instance.gameObject.activeInHierarchy)
            {
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(BeachActivityStatusUI.instance);
            }
        }

        EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryBeachMap);
        EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveBeachMap);
        EventManager.UnregisterEvent(ON_SANDCASTLE_CLICK_EVENT, OnSandCastleClicked);
        UpdateBtnStatus();
        _isInited = false;
    }

    public override void Kill()
    {
        //活动已关闭时不再执行Kill，避免关闭后仍通过LeaveBeachMap离开地图并重置活动状态
        if (!_userModel.isClosed)
        {
            base.Kill();
            _isInited = false;
            EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryBeachMap);
            EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveBeachMap);
            EventManager.UnregisterEvent(ON_SANDCASTLE_CLICK_EVENT, OnSandCastleClicked);
            UpdateBtnStatus();
            // Leaving comes last, after the handlers are gone; it switches maps only when the
            // player is on the beach map.
            LeaveBeachMap();
        }     
    }

    /// <summary>
    /// Returns the pre-level count while a level is being played, which is -1 if no beach level has
    /// started.
    /// </summary>
    public int GetCurEnergy(bool isPlayingLevel)
    {
        //游戏中体力在下关卡前被扣减了
        if (isPlayingLevel)
        {
            return _energyLeftBeforeLevel;
        }
        return _userModel.energyLeft;
    }

    /// <summary>
    /// Switches only when the player is not already on the beach map; the map change runs from the
    /// loading screen's callback.
    /// </summary>
    private void EnteryBeachMap()
    {
        if (Singleton<GameManager>.Instance.User.CurrentMap != MapType.BeachParty)
        {
            LoadingTips.Instance.Show(true, GotoActivityMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
    }
    /// <summary>
    /// Swaps in the beach shovel view: it is parented beside the normal energy view, reset to the
    /// local origin, moved first among its siblings and registered as current while the normal view
    /// is hidden. GotoHomeMap undoes this.
    /// </summary>
    private void GotoActivityMap()
    {
        HopEnvController.Current.Status = HopEnvStatus.BeachPartyMap;
        HopEnvController.Current.ChangeMap(MapType.BeachParty.ToString());
        _energyPropView = GameObject.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(ENERGY_PROP_VIEW_PREFAB)).
                    GetComponent<BeachActivityEnergyPropertyView>();
        _energyPropView.transform.SetParent(UserInfo.Current.energyPropertyView.transform.parent);
        _energyPropView.transform.localPosition = Vector3.zero;
        _energyPropView.transform.localScale = Vector3.one;
        _energyPropView.transform.localEulerAngles = Vector3.zero;
        _energyPropView.GetComponent<RectTransform>().SetSiblingIndex(0);
        UserInfo.Current.energyPropertyView.gameObject.SetActive(false);
        UserInfo.Current.SetCurrEnergyPropertyView(_energyPropView);

        // Marks a fresh entry for the tracking and result checks in OnEnteredMapScene.
        _lastLevelRes = -1;
    }

    private void OnPrepareLeaveBeachMap()
    {
        CheckReissueAwards();
    }

    private void CheckReissueAwards()
    {
        List<int> levelIds = BeachActivityConfig.Current.GetLevels(_userModel.period);
        // Covers a stage that was finished but whose gift view never closed, e.g. the game was
        // quit. Awards are sent once per stage (tracked by SetGotPeriodAwards), then the stage
        // advances. Any extra wins are carried over by subtracting the stage size instead of
        // setting winCount to zero. While a gift view is still pending, its closing advances the
        // stage instead.
        if (_userModel.winCount >= levelIds.Count && _awardsCache == null)
        {
            if (_userModel.GetIsGotPeriodAwards(_userModel.period) == false)
            {
                _awardsCache = BeachActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                SendAwards();
                // Reissued awards are not shown in a gift view, so their held-back display is
                // released at once.
                ClearDelayInfos();
                _awardsCache = null;
            }
            // Example: stage 0 with 5 levels and winCount 6 becomes period 1 with winCount 1.
            if (_userModel.period < 2)//做完的期数没到2，那么往下一期做，否则代表做完了
            {
                _userModel.period++;
                _userModel.winCount -= levelIds.Count;
            }
            else 
            {
                _userModel.isCompleted = true;
            }
        }
    }

    /// <summary>
    /// Settles unpaid stages before the loading screen switches back home.
    /// </summary>
    private void LeaveBeachMap()
    {
        if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
        {
            OnPrepareLeaveBeachMap();
            LoadingTips.Instance.Show(true, GotoHomeMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
    }
    /// <summary>
    /// Restores the normal energy view only if the beach view is still the current one, destroys
    /// the beach view, and returns to the map recorded as LastMap.
    /// </summary>
    private void GotoHomeMap()
    {
        if (_energyPropView != null)
        {
            if (UserInfo.Current != null && UserInfo.Current.energyPropertyView == _energyPropView)
            {
                UserInfo.Current.SetCurrEnergyPropertyView(null);
                UserInfo.Current.energyPropertyView.gameObject.SetActive(true);
            }
            GameObject.Destroy(_energyPropView.gameObject);
            _energyPropView = null;
        }
        HopEnvController.Current.Status = HopEnvStatus.Normal;
        HopEnvController.Current.ChangeMap(Singleton<GameManager>.Instance.User.LastMap.ToString());
        if (BeachActivityMapUI.Instance != null)
        {
            BeachActivityMapUI.Instance.OnExitBeachActivity();
        }
    }
   
    #endregion

    /// <summary>
    /// Next level to play: index winCount in the current stage. A full stage points to the first
    /// level of the next stage; a full stage 2 repeats its last level. Example: with stages of 5
    /// levels, period 0 and winCount 5 gives stage 1's first level, and period 2 and winCount 5
    /// gives index 4 of stage 2.
    /// </summary>
    public override int GetLevelId()
    {
        List<int> levelIds = BeachActivityConfig.Current.GetLevels(_userModel.period);
        int levelIndex = _userModel.winCount;

        if (levelIndex >= levelIds.Count)
        {
            if (_userModel.period == 2)
            {
                levelIndex = levelIds.Count - 1;
            }
            else
            {
                levelIds = BeachActivityConfig.Current.GetLevels(_userModel.period + 1);
                levelIndex = 0;
            }
        }
        return levelIds[levelIndex];
    }

    /// <summary>
    /// On quitting from the beach map, unpaid stages are settled. A closed flag whose closing
    /// cutscene never played is cleared.
    /// </summary>
    public override void OnPrepareQuitGame()
    {
        //离开海滩活动
        if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
        {
            OnPrepareLeaveBeachMap();
        }
        if (_userModel.isClosed && (_userModel.isCloseCutsceneFinished == false))
        {
            _userModel.isClosed = false;
        }
    }

    /// <summary>
    /// Turns the daily main UI popup back on unless the login lands on the beach map.
    /// </summary>
    public override void OnUserLogin()
    {
        if (Singleton<GameManager>.Instance.User.CurrentMap != MapType.BeachParty)
        {
            _isCanAutoShowMainUI = true;
        }
    }

    /// <summary>
    /// The alert text comes from the language key; the flag makes the next time-up check leave
    /// instead of alerting again.
    /// </summary>
    private void ShowCloseAlert()
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.content = LangConfig.Current.GetLangByKey("Summer_Event_EndPop");
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_BeachActivityClose, alertInfo, AlertType.OK);
        _isCloseAlerted = true;
    }

    /// <summary>
    /// Opens the status panel only while the activity is running; the tracker receives the
    /// zero-based period.
    /// </summary>
    private void OnSandCastleClicked()
    {
        if (GetActivityStatus() == ActivityStatus.Started)
        {
            PopupPanelManager.Current.ShowBeachActivityStatusUI();

            //跟踪
            Tracker.Instance.TrackBeachPartyInfo(_userModel.period.ToString(), "1");
        }
    }
}
