/*
 * Runs the piggy-bank activity. Coins won in levels are multiplied into saved money, the amount is
 * mapped to a fill state and a pig animation, and the box is auto-shown once on the house or
 * island map. Breaking the pot goes through a confirm box when money is below the minimum. Init
 * registers the level-win and purchase events, and Close or Kill unregister them and reset
 * _isInited, so Init can register again later. A successful purchase of the pot item marks the
 * user model completed, and the next Refresh then closes the activity.
 */
using System.Collections.Generic;
using MTUnity;
using MTUnity.Purchase;
using MTUnity.Utils;
using UnityEngine;

public class SaveMoneyActivityController : ActivityController
{
    public const string ICON_PATH_1 = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus1.png";
    public const string ICON_PATH_2 = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus2.png";
    public const string ICON_PATH_3 = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus3.png"; 
    public const string ACTIVITY_BOX_PATH = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/MapUISaveMoney.prefab";
    public const string ACTIVITY_PIG_SPINE_PATH = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyPigSpine.prefab";

    public static string IAP_KEY = "com.matchington.mansion.savingpot499";
    public static string IAP_KEY_TARGET = "com.matchington.mansion.coinpackage499";
    public const string LANGUAGE_KEY_BUY_CONFIRM = "DailyEvent_SaveMoney_Ensure";
    public static int REWARD_TIMES = 10;
    public static int MONEY_FULL = 6000;
    public static int MONEY_MININUM = 3000;
    public static bool HasWatchedAD = false;
    /// <summary>
    /// A single static list shared by all callers of AwardItems. Its first item is reused and
    /// overwritten on each read.
    /// </summary>
    private static List<SystemAwardItem> _awardItems = new List<SystemAwardItem>();

    private bool _isInited = false;
    private bool _needShowLevelRewardUI = false;
    /// <summary>
    /// -1 means not yet computed. GetHistoryLastMoney replaces it once and then returns the cached
    /// value from then on.
    /// </summary>
    private static int _historyLastMoney = -1;

    private SaveMoneyActivityUserModel _activityUserModel = new SaveMoneyActivityUserModel();

    public static List<SystemAwardItem> AwardItems
    {
        get
        {
            IActivityController controller = MTUnity.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney);
            // When no controller is running, the money comes from the most recent saved activity.
            // Either way the amount is clamped to the range from minimum to full, so with 1200
            // saved the award shows 3000, and with 7000 it shows 6000.
            int money = SaveMoneyActivityController.MONEY_MININUM;
            if (controller == null)
            {
                money = GetHistoryLastMoney();
            }
            else 
            {
                money = ((SaveMoneyActivityUserModel)controller.GetUserModel()).money;
            }
            money = Mathf.Clamp(money, SaveMoneyActivityController.MONEY_MININUM, SaveMoneyActivityController.MONEY_FULL);
            if (_awardItems.Count == 0)
            {
                _awardItems.Add(new SystemAwardItem(SysteItemType.Diamond, 0, money));
            }
            else
            {
                _awardItems[0].num = money;
            }
            return _awardItems;
        }
    }

    public override void Init()
    {
        // The guard stops a second Init from registering the same handlers twice. Close and Kill
        // clear it.
        if (!_isInited)
        {
            _isInited = true;

            MTUnity.EventManager.RegisterEvent<int>("LEVEL_WIN_GOT_COIN", OnLevelWinGotCoin);
            MTUnity.EventManager.RegisterEvent<int>("LEVEL_WIN_GOT_COIN_AD", OnLevelWinGotCoinAD);
            MTUnity.EventManager.RegisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);
        }
    }

    public override string[] GetABNames()
    {
        return new string[] { "dailyeventsavemoney.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_SaveMoney;
    }

    public override bool HasLvBtnDeco
    {
        get
        {
            return false;
        }
    }

    public override ActivityUserModel GetUserModel()
    {
        return _activityUserModel;
    }

    public override string GetActivityName()
    {
        return "储蓄罐（活动 B）";
    }

    public override bool GetIsShowAwardsInLevel()
    {
        ActivityStatus activityStatus = GetActivityStatus();
        return activityStatus == ActivityStatus.Started && this._activityUserModel.isOpenCutsceneFinished
            && IsResReady && MTUnity.Singleton<GameManager>.Instance.CurrLevelStatus != null && MTUnity.Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel();
    }

    public override bool GetIsCanShowMapEntry()
    {
        ActivityStatus activityStatus = GetActivityStatus();
        return activityStatus == ActivityStatus.Started && this._activityUserModel.isOpenCutsceneFinished
            && IsResReady;
    }

    public override void SetUserModelData(MTJSONObject data, long serverTime)
    {
        base.SetUserModelData(data, serverTime);
        // A closed model gets no entry update here. Close and Kill refresh the entry themselves.
        if (!_activityUserModel.isClosed)
        {
            UpdateBtnStatus();
        }
    }

    private void UpdateBtnStatus()
    {
        if (SaveMoneyActivityEntry.Instance != null)
        {
            SaveMoneyActivityEntry.Instance.UpdateView();
        }
    }

    public override void OnEnteredMapScene()
    {
        base.OnEnteredMapScene();
        HasWatchedAD = false;
        UpdateBtnStatus();
    }

    protected override void OnABDownloadComplete()
    {
        base.OnABDownloadComplete();
        UpdateBtnStatus();
    }

    public override bool Refresh(float delta)
    {
        if (base.Refresh(delta))
        {
            // A completed activity, for example after a successful pot purchase, is closed on the
            // next refresh and reported as not running.
            if (_activityUserModel.isCompleted)
            {
                Close(false);
                return false;
            }
            return true;
        }
        return false;
    }

    public override void OnLevelWin()
    {
        if (GetIsShowAwardsInLevel())
        {
            // The flag is consumed by ShowLevelReward, which returns true at most once per
            // qualifying win.
            _needShowLevelRewardUI = true;
        }
    }

    public override bool ShowLevelReward()
    {
        if (_needShowLevelRewardUI)
        {
            _needShowLevelRewardUI = false;
            return true;
        }
        return false;
    }

    public override void Close(bool byServer)
    {
        if (!_activityUserModel.isClosed)
        {
            // The close only runs if resources are ready or the opening cutscene never started.
            // Otherwise the call does nothing and the handlers stay registered.
            if (IsResReady || !_activityUserModel.isOpenCutsceneTriggered)
            {
                base.Close(byServer);
                _isInited = false;

                _activityUserModel.isCloseCutsceneFinished = true;
                MTUnity.EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN", OnLevelWinGotCoin);
                MTUnity.EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN_AD", OnLevelWinGotCoinAD);
                MTUnity.EventManager.UnregisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);

                UpdateBtnStatus();
            }
        }
    }

    public void OnLevelWinGotCoin(int coin)
    {
        if (GetIsShowAwardsInLevel())
        {
            // Level coins are multiplied by REWARD_TIMES, so a 50-coin win adds 500. It only
            // counts while GetIsShowAwardsInLevel holds, which means the activity is started, the
            // opening cutscene is finished, resources are ready, and the level is a main or bonus
            // level. The ad variant differs only in the flag passed to AddMoney.
            _activityUserModel.AddMoney(coin * REWARD_TIMES, true);
        }
    }

    public void OnLevelWinGotCoinAD(int coin)
    {
        if (GetIsShowAwardsInLevel())
        {
            _activityUserModel.AddMoney(coin * REWARD_TIMES, false);
        }
    }

    public override void Kill()
    {
        if (!_activityUserModel.isClosed)
        {
            base.Kill();
            _isInited = false;

            MTUnity.EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN", OnLevelWinGotCoin);
            MTUnity.EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN_AD", OnLevelWinGotCoinAD);
            MTUnity.EventManager.UnregisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);

            UpdateBtnStatus();
        }
    }

    public SaveMoneyState GetSaveMoneyState()
    {
        SaveMoneyState state = SaveMoneyState.NotReachMininum;
        SaveMoneyActivityUserModel userModel = (SaveMoneyActivityUserModel)GetUserModel();
        if (userModel != null)
        {
            int money = userModel.money;
            // Full covers money at or above 6000, and ReceiveMininumButNotFull covers 3000 to
            // 5999. Anything else, including negative money or a null model, stays
            // NotReachMininum.
            if (money >= MONEY_FULL)
            {
                state = SaveMoneyState.Full;
            }
            else if (money >= MONEY_MININUM && money < MONEY_FULL)
            {
                state = SaveMoneyState.ReceiveMininumButNotFull;
            }
        }
        return state;
    }

    public SaveMoneyPigState GetSaveMoneyPigState()
    {
        SaveMoneyPigState pigStatus = SaveMoneyPigState.state1;
        SaveMoneyActivityUserModel userModel = (SaveMoneyActivityUserModel)GetUserModel();
        if (userModel != null)
        {
            int money = userModel.money;
            if (money >= MONEY_FULL)
            {
                pigStatus = SaveMoneyPigState.state5;
            }
            else if (money >= MONEY_MININUM && money < MONEY_FULL)
            {
                // The midpoint of the upper band is 3000 + 3000/2 = 4500, so 4500 to 5999 gives
                // state4 and 3000 to 4499 gives state3. In the lower band the split is at 1500:
                // 1500 to 2999 gives state2, and 0 to 1499 gives state1.
                if (money >= MONEY_MININUM + (MONEY_FULL - MONEY_MININUM) / 2)
                {
                    pigStatus = SaveMoneyPigState.state4;
                }
                else
                {
                    pigStatus = SaveMoneyPigState.state3;
                }
            }
            else if (money < MONEY_MININUM && money >= 0)
            {
                if (money >= MONEY_MININUM / 2)
                {
                    pigStatus = SaveMoneyPigState.state2;
                }
                else
                {
                    pigStatus = SaveMoneyPigState.state1;
                }
            }
        }
        return pigStatus;
    }

    public int GetMoney()
    {
        SaveMoneyActivityUserModel userModel = (SaveMoneyActivityUserModel)GetUserModel();
        // Clamped to 0 to MONEY_FULL, so the UI never shows more than a full bank even if more was
        // added.
        return Mathf.Clamp(userModel.money, 0, MONEY_FULL);
    }

    public int GetLastMoney()
    {
        SaveMoneyActivityUserModel userModel = (SaveMoneyActivityUserModel)GetUserModel();
        return Mathf.Clamp(userModel.lastMoney, 0, MONEY_FULL);
    }

    public int GetLevelRewardMoney()
    {
        return LevelTopBar.Current.CoinReward * REWARD_TIMES;
    }

    public GameObject GetPigSpinePrefab()
    {
        return MTUnity.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(ACTIVITY_PIG_SPINE_PATH);
    }

    public override bool CheckMapSceneAutoShow(MapType mapType)
    {
        if (mapType == MapType.House || mapType == MapType.Island)
        {
            SaveMoneyActivityUserModel activityUserModel = (SaveMoneyActivityUserModel)GetUserModel();
            // The box opens automatically only once per activity (hasAutoPopup), and only with
            // time left and resources ready. Opening it also marks both opening-cutscene flags as
            // done, which lets GetIsShowAwardsInLevel and GetIsCanShowMapEntry start returning
            // true.
            if (activityUserModel != null && !activityUserModel.hasAutoPopup && activityUserModel.timeLeft > 0 && IsResReady)
            {
                Tracker.Instance.TrackOpenPiggyBank();
                activityUserModel.hasAutoPopup = true;
                activityUserModel.isOpenCutsceneTriggered = true;
                activityUserModel.isOpenCutsceneFinished = true;
				PopupPanelManager.Current.ShowSaveMoneyActivityBox(true);
                MTUnity.EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
                UpdateBtnStatus();
                Tracker.Instance.TrackPiggyBankPanel(0, 0);
                return true;
            }
        }
        return false;
    }

    public void BreakSavePot(int source, System.Action ensureAction = null, System.Action cancelAction = null, System.Action closeAction = null, System.Action escapeAction = null)
    {
        bool hasConfirmBox = false;
        // Below the minimum, a confirm box shows the minimum amount, and ensureAction runs only if
        // the player accepts. At or above the minimum, ensureAction runs at once. The final
        // tracking call passes 0 when a confirm box was shown and 1 when it was not.
        if (GetMoney() < MONEY_MININUM)
        {
            ConfirmBoxInfo confirmBoxInfo = new ConfirmBoxInfo();
            confirmBoxInfo.content = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_BUY_CONFIRM);
            confirmBoxInfo.onEnsure = () =>
            {
                Tracker.Instance.TrackPiggyClick(1, 0, source);
                if (ensureAction != null)
                {
                    ensureAction();
                }
            };
            confirmBoxInfo.onCancel = () =>
            {
                if (cancelAction != null)
                {
                    cancelAction();
                }
            };
            confirmBoxInfo.onClose = () =>
            {
                if (closeAction != null)
                {
                    closeAction();
                }
            };
            confirmBoxInfo.escapeEvent = () =>
            {
                // Escaping the confirm box prefers escapeAction and falls back to closeAction, so
                // a caller that passes only closeAction still gets notified.
                if (escapeAction != null)
                {
                    escapeAction();
                }
                else if (closeAction != null)
                {
                    closeAction();
                }
            };
            confirmBoxInfo.num = MONEY_MININUM;
            confirmBoxInfo.icon = AssetUtility.CreateSystemItem(SysteItemType.Diamond, 1);
            PopupPanelManager.Current.ShowConfirmBox(confirmBoxInfo);
            hasConfirmBox = true;
        }
        else
        {
            if (ensureAction != null)
            {
                ensureAction();
            }
        }
        Tracker.Instance.TrackPiggyClick(0, hasConfirmBox ? 0 : 1, source);
    }

    private static int GetHistoryLastMoney()
    {
        if (_historyLastMoney < 0)
        {
            // The cache is set to 0 first, so even when no data is found this runs once and later
            // calls return 0.
            _historyLastMoney = 0;
            MTJSONObject activityConfigData = MTUnity.Singleton<ActivityManager>.Instance.GetActivityConfigDataModel().Data;
            MTJSONObject activityUserData = MTUnity.Singleton<ActivityManager>.Instance.GetActivityUserModel().Data;

            if (activityConfigData != null && activityUserData != null)
            {
                int maxActivityID = 0;
                // Among the config entries of the SaveMoney type, the entry with the highest
                // activityID that also has user data wins. For ids 3 and 7 that both have saved
                // money, the money of 7 is kept.
                for (int i = 0; i < activityConfigData.list.Count; i++)
                {
                    MTJSONObject activityConfigItemData = activityConfigData[i];
                    if (activityConfigItemData.GetString("type", string.Empty) == ActivityType.DailyEvent_SaveMoney.ToString())
                    {
                        if (activityConfigItemData.GetInt("activityID", 0) > maxActivityID)
                        {
                            int activityID = activityConfigItemData.GetInt("activityID", -1);
                            MTJSONObject activityUserItemData = activityUserData.Get(activityID.ToString());
                            if (activityUserItemData != null)
                            {
                                _historyLastMoney = activityUserItemData.GetInt("money", 0);
                                maxActivityID = activityID;
                            }
                        }
                    }
                }
            }
        }
        return _historyLastMoney;
    }

    public void OnPurchaseFinished(string iapId, MTPurchaseResult result, string message)
    {
        if (result == MTPurchaseResult.Success)
        {
            IAPItem iap = IAPConfig.Current.GetIAPItemByID(iapId);
            // Only a successful purchase of the pot item completes the activity. Other items and
            // other results leave the model as it is.
            if (iap != null && iap.iapKey == SaveMoneyActivityController.IAP_KEY)
            {
                GetUserModel().isCompleted = true;
            }
        }
    }
}
