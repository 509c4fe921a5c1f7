/*
 * Runs the hot-air-balloon daily event on the house and island maps. Bombs earned in a level go
 * into a cache. On map entry they move the user model from period 0 (collecting) to period 1 (base
 * awards pending) and then to period 2 (ranking). CheckMapSceneAutoShow picks at most one step per
 * call: the main UI, an award box, the intro cutscene or the close cutscene. A gift view pauses
 * the activity until OnGotAwards resumes it. New config and user data are held in the _next fields
 * while the current activity is still winding down, and CheckNextBalloonActivity applies them once
 * the close cutscene and all awards are done.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector;
using MTUnity.Utils;

/// <summary>
/// Controller for one balloon activity; the gate on incoming data, the award caches and the
/// cutscene flags together decide when its map balloon and popups appear.
/// </summary>
public class BalloonActivityController : ActivityController {
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/MapUIBalloonBox.prefab";
    public const string FIRST_ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus1.prefab";
    public const string SECOND_ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus2.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonLevelIcon.png";
    public const string MAP_BALLOON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/DailyEventBalloon_Map.prefab";
    public const string TREASTURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/TreasureBox.prefab";

    /// <summary>
    /// Delay handles that hold the gold and energy display at its old value while an award box is
    /// open; they are passed into OpenGiftView.Data, and ClearDelayInfos removes any left over.
    /// </summary>
    public PropertyViewDelayInfo<int> currGoldDelayInfo;
    public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo;

    /// <summary>
    /// Set by OnLevelWin and consumed once by ShowLevelReward.
    /// </summary>
    private bool _needShowLevelRewardUI;
    /// <summary>
    /// Stops Init from registering the HopEnv status handler twice; Close and Kill reset it so a
    /// later Init registers again.
    /// </summary>
    private bool _isInited;

    /// <summary>
    /// The cutscene names below fill {0}; OnCutsceneFinished compares cutscene.name against the
    /// bare names, not the full path.
    /// </summary>
    public const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/Activity/DailyEventBalloon/Cutscenes/{0}.prefab";
    private const string _CUTSCENE_START_HOUSE = "E_HotAirBalloon_Intro";
    private const string _CUTSCENE_CLOSE_PERIOD_2_HOUSE = "E_HotAirBalloon_End";
    private const string _CUTSCENE_CLOSE_PERIOD_0_HOUSE = "E_HotAirBalloon_Disappear";
    private const string _CUTSCENE_START_ISLAND = "E_HotAirBalloon_Intro_Island";
    private const string _CUTSCENE_CLOSE_PERIOD_2_ISLAND = "E_HotAirBalloon_End_Island";
    private const string _CUTSCENE_CLOSE_PERIOD_0_ISLAND = "E_HotAirBalloon_Disappear_Island";
    /// <summary>
    /// True from the moment a start or close cutscene is played until OnCutsceneFinished; while
    /// set, balloon clicks, balloon destruction and acceptance of new activity data are blocked.
    /// </summary>
    private bool _isPlayingCutScene;
    private FireBalloon _mapBalloon;
    private UnityEngine.GameObject _treasureBox;

    BalloonActivityUserModel _userModel = new BalloonActivityUserModel();

    /// <summary>
    /// Config, user data and server time for the next activity, held back while the current one is
    /// not yet fully closed.
    /// </summary>
    private MTJSONObject _nextActivityConfig;
    private MTJSONObject _nextActivityUserData;
    private long _nextActivityServerTime;

    /// <summary>
    /// Bombs from the last level, copied on map entry and used afterwards for the entry's count
    /// animation and the balloon's victory animation.
    /// </summary>
    private int _bombsGotInLevel;

    public override ActivityType GetActivityType() {
        return ActivityType.DailyEvent_Balloon_A;
    }

    public override string GetActivityName() {
        return "热气球活动";
    }

    public override string[] GetABNames() {
        return new string[] { "dailyeventballoon.ab", FB_HEAD_PORTRAIT_AB_NAME };
    }

    /// <summary>
    /// Idempotent: calling it again without a Close or Kill in between does nothing.
    /// </summary>
    public override void Init() {
        if (!_isInited) {
            MTUnity.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            _isInited = true;
        }
    }

    /// <summary>
    /// Any change of HopEnv status re-runs balloon placement and visibility; Visit hides the
    /// balloon.
    /// </summary>
    private void OnHopEnvStatusChanged(HopEnvStatus status) {
        UpdateMapBalloon();
    }

    /// <summary>
    /// Level awards show only while the activity is Started, the intro cutscene has finished,
    /// resources are ready and the current level is a main or bonus level.
    /// </summary>
    public override bool GetIsShowAwardsInLevel() {
        ActivityStatus status = GetActivityStatusInLevel();
        return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady
            && GameManager.Instance.CurrLevelStatus != null
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel();
    }

    /// <summary>
    /// The entry stays visible through TimeUp and after Closed until the close cutscene has run, so
    /// the player can still reach the ending; it never shows before the intro finishes.
    /// </summary>
    public override bool GetIsCanShowMapEntry() {
        ActivityStatus status = GetActivityStatus();
        return (status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished
            || status == ActivityStatus.TimeUp
            || status == ActivityStatus.Closed && !_userModel.isCloseCutsceneFinished)
            && IsResReady;
    }

    public override bool GetIsCanShowLvBtnDeco() {
        ActivityStatus status = GetActivityStatus();
        return (status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished)
            && IsResReady;
    }

    public override ActivityUserModel GetUserModel() {
        return _userModel;
    }

    /// <summary>
    /// Accepts new config only when this activity is Opened, or is Closed with its close cutscene
    /// done, nothing playing and no rank awards left to show; otherwise it is stashed for
    /// CheckNextBalloonActivity. For example, while rank awards still sit in periodTwoAwardsCache,
    /// a new config is only stored.
    /// </summary>
    public override void SetConfigData(MTJSONObject data) {
        if (GetActivityStatus() == ActivityStatus.Closed && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene && _userModel.periodTwoAwardsCache.Count == 0 ||
            GetActivityStatus() == ActivityStatus.Opened) {
            base.SetConfigData(data);
        } else {
            _nextActivityConfig = data;
        }
    }

    /// <summary>
    /// Uses the same gate as SetConfigData; the stash path returns early, so the rank, UI and NPC
    /// steps below run only for data that was actually applied.
    /// </summary>
    public override void SetUserModelData(MTJSONObject data, long serverTime) {
        if (GetActivityStatus() == ActivityStatus.Closed && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene && _userModel.periodTwoAwardsCache.Count == 0 ||
            GetActivityStatus() == ActivityStatus.Opened) {
            base.SetUserModelData(data, serverTime);
        } else {
            _nextActivityUserData = data;
            _nextActivityServerTime = serverTime;
            return;
        }

        _userModel.RefreshRankList();

        if (!_userModel.isClosed) {
            UpdateBtnStatus();
            UpdateMapBalloon();
        }

        if (!_userModel.hasGotNPCHeadIconsAndNames) {
            // Asks for robot info with an id scaled from the NPC count; with 20 NPCs the product
            // is 10 to 16, truncated to an int.
            int randomId = (int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.5f, 0.8f));
            GameServerHelper.Instance.GetEventCRobotsInfo(randomId);
        }
    }

    /// <summary>
    /// Status stays frozen until NPC icons and names arrive; OnGetEventCRobotsInfoResult calls this
    /// again once they do.
    /// </summary>
    protected override void UpdateStatus() {
        if (_userModel.hasGotNPCHeadIconsAndNames) {
            base.UpdateStatus();
        }
    }

    /// <summary>
    /// Order matters here: leftover display delays are cleared, the bomb cache is snapshotted
    /// before CheckBombCache runs, the period is settled, and then the activity pauses if bombs
    /// arrived.
    /// </summary>
    public override void OnEnteredMapScene() {
        base.OnEnteredMapScene();
        ClearDelayInfos();
        _bombsGotInLevel = _userModel.bombCache;
        CheckBombCache();

        // In period 1, either the base awards were already granted, so the period advances to 2,
        // or the cache is refilled from config so CheckAwardsCache has something to send.
        if (_userModel.period == 1) {
            if (_userModel.hasGotBaseAwards) {
                _userModel.period = 2;
            } else {
                _userModel.periodOneAwardsCache = BalloonActivityConfig.Current.GetBaseAwards();
            }
        }

        // While paused, CheckMapSceneAutoShow shows nothing and a local Close is refused.
        if (_bombsGotInLevel > 0) {
            Pause();
        }
    }

    /// <summary>
    /// Skipped entirely when there is no current UserInfo, so the handles then stay set.
    /// </summary>
    private void ClearDelayInfos() {
        if (UserInfo.Current != null) {
            if (currGoldDelayInfo != null) {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(currGoldDelayInfo);
                currGoldDelayInfo = null;
            }
            if (currEnergyDelayInfo != null) {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                currEnergyDelayInfo = null;
            }
        }
    }

    /// <summary>
    /// Does nothing when no bombs are cached. Otherwise it reports the new total (count plus cache)
    /// and notifies the model; in period 0, reaching baseAwawrdBombCount (for example, a count of
    /// 10 against a threshold of 10) moves to period 1 and queues the base awards.
    /// </summary>
    private void CheckBombCache() {
        if (_userModel.bombCache != 0) {
            Tracker.Instance.TrackGotBalloonBomb(_userModel.playerGroup, _userModel.bombCache.ToString(), (_userModel.bombCount + _userModel.bombCache).ToString(), GetConfig().Id.ToString());
            _userModel.OnBombCountChanged();
            if (_userModel.period == 0 && _userModel.bombCount >= BalloonActivityConfig.Current.baseAwawrdBombCount) {
                _userModel.period = 1;
                _userModel.periodOneAwardsCache = BalloonActivityConfig.Current.GetBaseAwards();
            }
        }
    }

    /// <summary>
    /// Sends at most one batch per call: base awards first, then rank awards. The flag set after
    /// each send stops it from being sent again. Returns true only when a batch was sent.
    /// </summary>
    private bool CheckAwardsCache() {
        if (!_userModel.hasGotBaseAwards && _userModel.periodOneAwardsCache.Count > 0) {
            SendAwards(_userModel.periodOneAwardsCache);
            _userModel.hasGotBaseAwards = true;
            return true;
        } else if (!_userModel.hasGotRankAwards && _userModel.periodTwoAwardsCache.Count > 0) {
            SendAwards(_userModel.periodTwoAwardsCache);
            _userModel.hasGotRankAwards = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Awards are credited before the box is shown, because ShowGiftView passes on the delay
    /// handles that AddAwardsToUser creates.
    /// </summary>
    private void SendAwards(List<SystemAwardItem> awards) {
        AddAwardsToUser(awards);
        ShowGiftView(awards);
    }

    private void AddAwardsToUser(List<SystemAwardItem> awards) {
        foreach (var award in awards) {
            GameManager.Instance.User.GetAward(award, TrackGotSource.BalloonActivity);

            if (award.type == SysteItemType.Diamond) {
                // A float.MaxValue delay holds the shown gold or energy at its old value until the
                // gift view releases it; an earlier energy one is released here. ClearDelayInfos
                // drops leftovers on the next map entry.
                currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, award.num);
            } else if (award.type == SysteItemType.Energy) {
                // The new energy delay is added before the previous one is removed, so only the
                // latest handle is kept; normal energy goes into the first EnergyStruct field and
                // unlimited energy into the second.
                PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(award.num, 0));
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                currEnergyDelayInfo = delayInfo;
            } else if (award.type == SysteItemType.UnlimitEnergy) {
                PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, award.num));
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                currEnergyDelayInfo = delayInfo;
            }
        }

        // Tracking uses wave "0" for base awards in period 1 and "1" otherwise. The rank maps to a
        // reward id: 1 gives "2", 2 gives "3", 3 gives "4", up to 15 gives "5", and beyond that
        // "6", so rank 9 reports "5" and rank 40 reports "6".
        string wave = _userModel.period == 1 ? "0" : "1";
        string rewardID = "0";
        if (wave == "0") {
            rewardID = BalloonActivityConfig.Current.baseAwardsGroupId.ToString();
        } else {
            int rank = _userModel.selfRankListItemData.rank;
            if (rank == 1) {
                rewardID = "2";
            } else if (rank == 2) {
                rewardID = "3";
            } else if (rank == 3) {
                rewardID = "4";
            } else if (rank <= 15) {
                rewardID = "5";
            } else {
                rewardID = "6";
            }
        }
        Tracker.Instance.TrackGotBalloonRewards(_userModel.playerGroup, wave, rewardID, GetConfig().Id.ToString());
    }

    /// <summary>
    /// In period 1 the box sits in the entry's content and plays a shake first;
    /// OnPeriodOneTreasureBoxShakeFinish then opens the gift view. In period 2 the box sits in the
    /// effect holder, uses a skin chosen by rank and opens at once. Both paths wait for
    /// OPEN_GIFT_VIEW_CLOSED and pause the activity.
    /// </summary>
    private void ShowGiftView(List<SystemAwardItem> awards) {
        UnityEngine.GameObject prefab = AssetBundleManager.Instance.LoadAsset<UnityEngine.GameObject>(TREASTURE_BOX_PREFAB);
        _treasureBox = UnityEngine.Object.Instantiate(prefab);

        if (_userModel.period == 1) {
            _treasureBox.transform.SetParent(BalloonActivityEntry.Instance.content);
            _treasureBox.transform.localPosition = new UnityEngine.Vector3(47, -47, 0);
            _treasureBox.transform.localScale = new UnityEngine.Vector3(0.17f, 0.17f);
            _treasureBox.transform.localEulerAngles = UnityEngine.Vector3.zero;

            Spine.Unity.SkeletonGraphic graphic = _treasureBox.transform.Find("Spine").GetComponent<Spine.Unity.SkeletonGraphic>();
            graphic.AnimationState.Complete += OnPeriodOneTreasureBoxShakeFinish;
            graphic.AnimationState.SetAnimation(0, "strike", false);
        } else if (_userModel.period == 2) {
            _treasureBox.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect));
            _treasureBox.transform.localPosition = UnityEngine.Vector3.zero;
            _treasureBox.transform.localScale = UnityEngine.Vector3.one * 0.45f;
            _treasureBox.transform.localEulerAngles = UnityEngine.Vector3.zero;
            UnityEngine.Object.DestroyImmediate(_treasureBox.GetComponent<CurveTemplate>());

            Spine.Unity.SkeletonGraphic graphic = _treasureBox.transform.Find("Spine").GetComponent<Spine.Unity.SkeletonGraphic>();
            graphic.transform.localScale = UnityEngine.Vector3.one;
            if (_userModel.selfRankListItemData.rank == 1) {
                graphic.Skeleton.SetSkin("bao_1");
            } else if (_userModel.selfRankListItemData.rank == 2) {
                graphic.Skeleton.SetSkin("bao_2");
            } else if (_userModel.selfRankListItemData.rank == 3) {
                graphic.Skeleton.SetSkin("bao_3");
            } else {
                graphic.Skeleton.SetSkin("bao_4");
            }

            // Zero mix times make strike, still1 and shou switch without blending.
            graphic.AnimationState.Data.DefaultMix = 0f;
            graphic.AnimationState.Data.SetMix("strike", "still1", 0);
            graphic.AnimationState.Data.SetMix("still1", "shou", 0);

            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(awards, _treasureBox.transform, currGoldDelayInfo, currEnergyDelayInfo, null, string.Empty, true));
        }

        // OnGotAwards unregisters itself, so each call here pairs with exactly one close handling
        // and one Resume.
        MTUnity.EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
        Pause();
    }

    /// <summary>
    /// Unsubscribes first so that later completions of the same track do not open the gift view
    /// again.
    /// </summary>
    private void OnPeriodOneTreasureBoxShakeFinish(Spine.TrackEntry trackEntry) {
        Spine.Unity.SkeletonGraphic graphic = _treasureBox.transform.Find("Spine").GetComponent<Spine.Unity.SkeletonGraphic>();
        graphic.AnimationState.Complete -= OnPeriodOneTreasureBoxShakeFinish;

        graphic.AnimationState.Data.DefaultMix = 0f;
        graphic.AnimationState.Data.SetMix("strike", "still1", 0);
        graphic.AnimationState.Data.SetMix("still1", "shou", 0);

        PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(_userModel.periodOneAwardsCache, _treasureBox.transform, currGoldDelayInfo, currEnergyDelayInfo, null, string.Empty, true));
    }

    /// <summary>
    /// Period 1 clears the base cache, reopens the main UI and advances to period 2. Period 2
    /// clears the rank cache and shows the main UI only if the activity is closed. Both then resume
    /// the activity paused in ShowGiftView.
    /// </summary>
    private void OnGotAwards(RewardBoxSourceType sourceType) {
        MTUnity.EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
        if (_userModel.period == 1) {
            _userModel.periodOneAwardsCache.Clear();
            PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
            Tracker.Instance.TrackBalloonPanel("1", "2", _userModel.selfRankListItemData.rank.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());
            _userModel.period = 2;
            UpdateBtnStatus();
        } else if (_userModel.period == 2) {
            _userModel.periodTwoAwardsCache.Clear();
            if (_userModel.isClosed) {
                PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
            }
        }

        Resume();
    }

    /// <summary>
    /// The next activity is applied only after the close cutscene, the rank awards and the main UI
    /// have all finished.
    /// </summary>
    public void OnMainUIClosed() {
        if (_userModel.period == 2 && _userModel.isClosed &&
            _userModel.periodTwoAwardsCache.Count == 0 && _userModel.isCloseCutsceneFinished) {
            CheckNextBalloonActivity();
        }
    }

    /// <summary>
    /// Serializes the current config and user models before they are replaced, resets this user
    /// model, then applies the stashed data and clears the stash. Nothing happens if no config is
    /// pending.
    /// </summary>
    private void CheckNextBalloonActivity() {
        if (_nextActivityConfig != null) {
            ActivityManager.Instance.GetActivityConfigDataModel().Serialize();
            SetConfigData(_nextActivityConfig);
            _nextActivityConfig = null;

            ActivityManager.Instance.GetActivityUserModel().SerializeToJson(UserDataSerializeType.Local);
            GetUserModel().Reset();
            SetUserModelData(_nextActivityUserData, _nextActivityServerTime);
            _nextActivityUserData = null;
            _nextActivityServerTime = 0;
        }
    }

    /// <summary>
    /// bombAdd is handed to the entry so it can animate that many newly earned bombs.
    /// </summary>
    private void UpdateBtnStatus(int bombAdd = 0) {
        if (IsResReady && BalloonActivityEntry.Instance != null) {
            BalloonActivityEntry.Instance.UpdateView();
            BalloonActivityEntry.Instance.ShowBombCount(bombAdd);
        }

        UpdateLvBtnDecoStatus();
    }

    public override void UpdateLvBtnDecoStatus() {
        if (IsResReady && BalloonActivityLvBtnDeco.Instance != null) {
            BalloonActivityLvBtnDeco.Instance.UpdateView();
        }
    }

    /// <summary>
    /// Once the bundle is downloaded, IsResReady can be true, so the entry and the balloon are
    /// rebuilt.
    /// </summary>
    protected override void OnABDownloadComplete() {
        base.OnABDownloadComplete();
        UpdateBtnStatus();
        UpdateMapBalloon();
    }

    /// <summary>
    /// Runs only in an active map scene. The balloon is kept while the activity is Started or
    /// TimeUp, or closed or completed with the close cutscene pending. It is created once, survives
    /// scene loads through DontDestroyOnLoad, and is placed per map. It is destroyed only after the
    /// close cutscene has finished and nothing is playing.
    /// </summary>
    private void UpdateMapBalloon() {
        if (!GameManager.Instance.IsActiveMapScene()) {
            return;
        }

        if (GetActivityStatus() == ActivityStatus.Started || GetActivityStatus() == ActivityStatus.TimeUp
            || (_userModel.isClosed && !_userModel.isCloseCutsceneFinished)
            || (_userModel.isCompleted && !_userModel.isCloseCutsceneFinished)) {
            if (_mapBalloon == null && IsResReady) {
                var prefab = AssetBundleManager.Instance.LoadAsset<UnityEngine.GameObject>(MAP_BALLOON_PREFAB);
                if (prefab != null) {
                    var inst = UnityEngine.Object.Instantiate(prefab);
                    inst.name = "DailyEventBalloon_Map";
                    UnityEngine.Object.DontDestroyOnLoad(inst);
                    _mapBalloon = inst.GetComponent<FireBalloon>();
                    EventTriggerListener.Get(inst).onClick += OnMapBalloonClicked;
                }
            }

            if (_mapBalloon != null) {
                if (GameManager.Instance.User.CurrentMap == MapType.House) {
                    _mapBalloon.transform.localPosition = new UnityEngine.Vector3(-51.4f, -1.0f, -12.14f);
                    _mapBalloon.spine.transform.localPosition = new UnityEngine.Vector3(0, 0, 1.8f);
                    _mapBalloon.spine.GetComponent<UnityEngine.MeshRenderer>().sortingOrder = 2315;
                } else if (GameManager.Instance.User.CurrentMap == MapType.Island) {
                    _mapBalloon.transform.localPosition = new UnityEngine.Vector3(-5.32f, 0, -249.57f);
                    _mapBalloon.spine.transform.localPosition = new UnityEngine.Vector3(0, 0, 0.6f);
                    _mapBalloon.spine.GetComponent<UnityEngine.MeshRenderer>().sortingOrder = 3715;
                }

                // Without a HopEnv controller the balloon's active state is left as it was;
                // otherwise Visit hides it, and it is shown only once the intro has been
                // triggered.
                if (HopEnvController.Current != null) {
                    HopEnvStatus status = HopEnvController.Current.Status;
                    if (status == HopEnvStatus.Visit) {
                        _mapBalloon.gameObject.SetActive(false);
                    } else {
                        _mapBalloon.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
                    }
                }
            }
        } else {
            if (_mapBalloon != null && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene) {
                UnityEngine.Object.DestroyImmediate(_mapBalloon.gameObject, true);
                _mapBalloon = null;
            }
        }
    }

    /// <summary>
    /// Clicks are ignored during a cutscene or when the balloon itself refuses them.
    /// </summary>
    private void OnMapBalloonClicked(UnityEngine.GameObject go) {
        if (!_isPlayingCutScene && _mapBalloon.IsCanClick()) {
            PopupPanelManager.Current.ShowBalloonActivityMainUI();
        }
    }

    /// <summary>
    /// A priority chain: the first matching branch decides, and true means something was shown. If
    /// resources are not ready in the rank branch, later branches are not tried and false is
    /// returned. For example, a rank of 5 against a lastShownRank of 8 in period 2 reopens the main
    /// UI.
    /// </summary>
    public override bool CheckMapSceneAutoShow(MapType mapType) {
        if (mapType == MapType.House || mapType == MapType.Island) {
            if (!IsPaused()) {
                // In period 2 with bombs still cached, nothing is shown until the count is
                // processed.
                if (_userModel.period == 2 && _userModel.bombCache != 0) {
                    // wait for bomb count
                } else if (_userModel.timeLeft > 0 && _userModel.period == 2 && _userModel.selfRankListItemData.rank < _userModel.lastShownRank) {
                    if (IsResReady) {
                        PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
                        Tracker.Instance.TrackBalloonPanel("1", "3", _userModel.selfRankListItemData.rank.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());
                        return true;
                    }
                } else if (_userModel.period == 1 && CheckAwardsCache()) {
                    return true;
                } else if (CheckStartCutscenePlay()) {
                    return true;
                } else if (CheckCloseCutscenePlay()) {
                    return true;
                } else if (_userModel.period == 2 && _userModel.isCloseCutsceneFinished && !_isPlayingCutScene
                         && _userModel.hasGotRankAwards && _userModel.periodTwoAwardsCache != null && _userModel.periodTwoAwardsCache.Count > 0) {
                    ShowGiftView(_userModel.periodTwoAwardsCache);
                    MTUnity.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs without blocking other popups: it refreshes the entry with the bomb snapshot, the
    /// balloon and the ranks, and celebrates when bombs were earned.
    /// </summary>
    public override void CheckNoBlockMapSceneAutoShow(MapType mapType) {
        if (mapType == MapType.House || mapType == MapType.Island) {
            UpdateBtnStatus(_bombsGotInLevel);
            UpdateMapBalloon();
            _userModel.RefreshRankList();
            if (_bombsGotInLevel > 0 && _mapBalloon != null) {
                _mapBalloon.PlayVictoryAnim();
            }
        }
    }

    /// <summary>
    /// Needs an existing balloon and time left. isOpenCutsceneTriggered is set first so that
    /// UpdateMapBalloon keeps the balloon visible while the intro plays.
    /// </summary>
    private bool CheckStartCutscenePlay() {
        if (IsResReady && _mapBalloon != null && !_userModel.isOpenCutsceneFinished && !_isPlayingCutScene && _userModel.timeLeft > 0) {
            _isPlayingCutScene = true;

            _userModel.isOpenCutsceneTriggered = true;
            _mapBalloon.gameObject.SetActive(true);

            MTUnity.EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            if (GameManager.Instance.User.CurrentMap == MapType.House) {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_HOUSE), CutsceneStartType.Event);
            } else if (GameManager.Instance.User.CurrentMap == MapType.Island) {
                CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_START_ISLAND), CutsceneStartType.Event);
            }

            Tracker.Instance.TrackOpenBalloon(_userModel.playerGroup, BalloonActivityConfig.Current.baseAwardsGroupId.ToString(), GetConfig().Id.ToString());
            CheckUnlockCharacters();
            return true;
        }

        return false;
    }

    /// <summary>
    /// isCloseCutsceneFinished is set when the close cutscene starts, not when it ends, so it plays
    /// only once; _isPlayingCutScene covers the span while it runs. Period 0 plays a disappearance
    /// with no awards; any other period credits rank awards immediately.
    /// </summary>
    private bool CheckCloseCutscenePlay() {
        if (IsResReady && _mapBalloon != null && _userModel.isClosed && !_isPlayingCutScene && !_userModel.isCloseCutsceneFinished) {
            _isPlayingCutScene = true;
            _userModel.isCloseCutsceneFinished = true;
            MTUnity.EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            if (_userModel.period == 0) {
                if (GameManager.Instance.User.CurrentMap == MapType.House) {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_PERIOD_0_HOUSE), CutsceneStartType.Event);
                } else if (GameManager.Instance.User.CurrentMap == MapType.Island) {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_PERIOD_0_ISLAND), CutsceneStartType.Event);
                }
            } else {
                _userModel.RefreshRankList();
                _userModel.periodTwoAwardsCache = BalloonActivityConfig.Current.GetRankAwards(_userModel.selfRankListItemData.rank);
                AddAwardsToUser(_userModel.periodTwoAwardsCache);
                _userModel.hasGotRankAwards = true;

                if (_mapBalloon != null) {
                    // The balloon skin follows the rank: 1 gives "b", 2 gives "c", 3 gives "d",
                    // and any other rank (for example 7) gives "a".
                    if (_userModel.selfRankListItemData.rank == 1) {
                        _mapBalloon.SetSpineSkin("b");
                    } else if (_userModel.selfRankListItemData.rank == 2) {
                        _mapBalloon.SetSpineSkin("c");
                    } else if (_userModel.selfRankListItemData.rank == 3) {
                        _mapBalloon.SetSpineSkin("d");
                    } else {
                        _mapBalloon.SetSpineSkin("a");
                    }
                }

                if (GameManager.Instance.User.CurrentMap == MapType.House) {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_PERIOD_2_HOUSE), CutsceneStartType.Event);
                } else if (GameManager.Instance.User.CurrentMap == MapType.Island) {
                    CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, _CUTSCENE_CLOSE_PERIOD_2_ISLAND), CutsceneStartType.Event);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Each known cutscene unregisters this handler and clears the playing flag; other cutscene
    /// names are ignored, and the handler then stays registered.
    /// </summary>
    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType) {
        if (cutscene.name == _CUTSCENE_START_HOUSE || cutscene.name == _CUTSCENE_START_ISLAND) {
            MTUnity.EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _userModel.isOpenCutsceneFinished = true;
            _isPlayingCutScene = false;

            UpdateBtnStatus();

            // After the intro, the main UI opens unless the activity closed while the intro was
            // playing.
            if (GetActivityStatus() != ActivityStatus.Closed) {
                PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
                Tracker.Instance.TrackBalloonPanel("0", "0", _userModel.selfRankListItemData.rank.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());
            }

            MTUnity.EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
        } else if (cutscene.name == _CUTSCENE_CLOSE_PERIOD_2_HOUSE || cutscene.name == _CUTSCENE_CLOSE_PERIOD_2_ISLAND) {
            MTUnity.EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _isPlayingCutScene = false;

            UpdateBtnStatus();

            UpdateMapBalloon();
        } else if (cutscene.name == _CUTSCENE_CLOSE_PERIOD_0_HOUSE || cutscene.name == _CUTSCENE_CLOSE_PERIOD_0_ISLAND) {
            MTUnity.EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
            _isPlayingCutScene = false;

            UpdateBtnStatus();

            UpdateMapBalloon();

            // Only the period 0 ending switches straight to the next activity; the period 2 ending
            // waits for the award box and OnMainUIClosed.
            CheckNextBalloonActivity();
        }
    }

    /// <summary>
    /// Flushes pending bombs and at most one award batch, and moves period 1 to period 2. A close
    /// whose cutscene never ran is undone, so isClosed is not left set without its ending.
    /// </summary>
    public override void OnPrepareQuitGame() {
        CheckBombCache();
        CheckAwardsCache();
        if (_userModel.period == 1) {
            _userModel.period = 2;
        }

        if (_userModel.isClosed && !_userModel.isCloseCutsceneFinished) {
            _userModel.isClosed = false;
        }
    }

    public override void OnLevelWin() {
        if (GetActivityStatus() == ActivityStatus.Started && _userModel.isOpenCutsceneFinished
            && GameManager.Instance.CurrLevelStatus != null
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel()) {
            // The cache is overwritten, not added to, with this level's bomb count.
            _userModel.bombCache = LevelController.Current.levelLog.bombGenerateCountForEventC;
            _needShowLevelRewardUI = true;
        }
    }

    public override void OnLevelComplete() {
        if (GetActivityStatus() == ActivityStatus.Started && _userModel.isOpenCutsceneFinished
            && GameManager.Instance.CurrLevelStatus != null
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel()) {
            _userModel.bombCache = LevelController.Current.levelLog.bombGenerateCountForEventC;
        }
    }

    /// <summary>
    /// Returns true once per win, then resets.
    /// </summary>
    public override bool ShowLevelReward() {
        if (_needShowLevelRewardUI) {
            _needShowLevelRewardUI = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// A server close only zeroes timeLeft. A local close needs resources ready or an intro that
    /// was never triggered, and also no pause, no period 1 and no pending bombs or base awards;
    /// otherwise the call is ignored.
    /// </summary>
    public override void Close(bool byServer) {
        if (!_userModel.isClosed) {
            if (byServer) {
                _userModel.timeLeft = 0;
            } else if (IsResReady || !_userModel.isOpenCutsceneTriggered) {
                if (!IsPaused() && _userModel.period != 1 && _userModel.bombCache == 0 && _userModel.periodOneAwardsCache.Count == 0) {
                    base.Close(byServer);

                    _isInited = false;
                    UpdateBtnStatus();
                }
            }
        }
    }

    /// <summary>
    /// Marks the mail as sent and stops HopEnv updates, then lets the balloon logic remove the
    /// balloon.
    /// </summary>
    public override void Kill() {
        if (!_userModel.isClosed) {
            base.Kill();

            _userModel.hasSentMail = true;
            _isInited = false;
            MTUnity.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);

            UpdateBtnStatus();
            UpdateMapBalloon();
        }
    }

    /// <summary>
    /// Supplies the NPC names that UpdateStatus waits for.
    /// </summary>
    public void OnGetEventCRobotsInfoResult(List<MTJSONObject> data) {
        _userModel.SetNPCHeadIconsAndNames(data);
        UpdateStatus();
        if (!_userModel.isClosed) {
            UpdateBtnStatus();
            UpdateMapBalloon();
        }
    }

    public override bool IsEntryPlayingAnim() {
        bool isPlayingAnim = false;

        if (BalloonActivityEntry.Instance != null) {
            isPlayingAnim = isPlayingAnim || BalloonActivityEntry.Instance.isPlayingAnim;
        }

        if (_treasureBox != null) {
            // The treasure box counts as animating for as long as it is active in the hierarchy.
            isPlayingAnim = isPlayingAnim || _treasureBox.activeInHierarchy;
        }

        return isPlayingAnim;
    }

    /// <summary>
    /// Among local balloon configs whose user data is closed after the intro was triggered, it
    /// picks the latest startAt, and on a tie the higher activityID; startAt values of 100 and 200
    /// pick 200, while ids 5 and 7 with equal startAt pick 7. If that activity has not sent its
    /// mail and a local day has passed since lastRefreshTime, one local mail is added and
    /// hasSentMail is set.
    /// </summary>
    public static void DelayOption(MTJSONObject localConf, MTJSONObject localUserData) {
        if (GameManager.Instance.User.CurrentMap == MapType.House || GameManager.Instance.User.CurrentMap == MapType.Island) {
            MTJSONObject targetConf = null;
            MTJSONObject targetUserData = null;
            if (localConf != null && localUserData != null) {
                foreach (var conf in localConf.list) {
                    if (conf.GetString("type", string.Empty) == ActivityType.DailyEvent_Balloon_A.ToString()) {
                        MTJSONObject userData = localUserData.Get(conf.GetInt("activityID").ToString());
                        if (userData != null && userData.GetBool("isClosed") && userData.GetBool("isOpenCutsceneTriggered")) {
                            if (targetConf == null) {
                                targetConf = conf;
                                targetUserData = userData;
                            } else {
                                if (conf.GetLong("startAt") > targetConf.GetLong("startAt")) {
                                    targetConf = conf;
                                    targetUserData = userData;
                                } else if (conf.GetLong("startAt") == targetConf.GetLong("startAt") &&
                                         conf.GetInt("activityID") > targetConf.GetInt("activityID")) {
                                    targetConf = conf;
                                    targetUserData = userData;
                                }
                            } 
                        }
                    }
                }
            }

            if (targetConf != null && targetUserData != null) {
                if (!targetUserData.GetBool("hasSentMail")) {
                    long lastRefreshTime = targetUserData.GetLong("lastRefreshTime");
                    if (TimeManager.IsCrossDayLocal(lastRefreshTime, false)) {
                        MailManager.current.AddLocalMail("Localmail_Balloon");
                        targetUserData.Set("hasSentMail", true);
                    }
                }
            }
        }
    }
}
