/*
 * Runs a repeating timed gift offer: each CheckToOpen on the map or diamond shop expires an
 * overdue gift and, when none is held, picks the next by one of three rules, starts its countdown
 * and may auto-pop its box. A gift lasts its DurationTime counted from _lastGiftTime; the next may
 * appear only after _nextGiftTime, set to start plus interval plus duration and pulled earlier
 * when a gift closes early. Grades climb after a purchase in the window, stay after coin spending
 * and drop otherwise. State round-trips through Local user data, and Init derives the open flag
 * and registers the purchase callback.
 */
using MTUnity;
using MTUnity.Utils;
using System;
using UnityEngine;

public class PromotionDaily : IPromotion
{

    public const string EVENT_STATE_CHANGED = "PromotionDaily.StateChanged";

    private static PromotionDaily _instance;

    /// <summary>
    /// Set from outside through CostCoins; a positive value keeps the next gift at the same grade,
    /// and it is zeroed whenever a gift opens.
    /// </summary>
    private int _costCoins;
    /// <summary>
    /// UTC timestamp before which no new gift is chosen; 0 means no gift has been issued since
    /// Reset, which sends non-SR users to FirstTimeGiftLogic.
    /// </summary>
    private long _nextGiftTime;
    /// <summary>
    /// Last issued item, kept after its gift closes so NextTimeGiftLogic can step from its Grade.
    /// </summary>
    private DiamondPayItem _lastIap;

    private DiamondPayItem _currentGift;
    /// <summary>
    /// Start time of the current or last gift; both the countdown and the purchase window of
    /// PurchasedGrade begin here.
    /// </summary>
    private long _lastGiftTime;
    private bool _isOpen;
    /// <summary>
    /// Set when the first download request is made, so later checks with assets still missing skip
    /// the request and carry on.
    /// </summary>
    private bool _isDownloadingAssets = false;

    private PromotionDaily()
    {

    }

    public static PromotionDaily Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionDaily();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
        get { return typeof(HopUIDiamondGiftEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof(CoinSaleGiftBoxPop); }
    }

    public bool IsOpen
    {
        get { return _isOpen && GetCurrentGiftLeftTime() > 0; }
        private set
        {
            // Fires EVENT_STATE_CHANGED only when the stored flag changes, so an expiry seen
            // through the getter raises nothing until a later assignment notices it.
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED, _isOpen);
            }
        }
    }

    public int CostCoins
    {
        get { return _costCoins; }
        set { _costCoins = value; }
    }

    public DiamondPayItem CurrentGift
    {
        get { return _currentGift; }
    }

    public bool CanShow
    {
        get
        {
            return IsOpen && AssetsReady;
        }
    }

    /// <summary>
    /// Grade of the dearest purchase recorded from _lastGiftTime to now, or -1 when none is found
    /// or its item is absent from DiamondPayConfig; both timestamps are passed as int.
    /// </summary>
    private int PurchasedGrade
    {
        get
        {
            long now = TimeUtil.GetUTCTimestamp(true);
            string expensiveId = MTUnity.Singleton<GameManager>.Instance.User.GetExpensivestPurchaseRecord((int)_lastGiftTime, (int)now);
            if (expensiveId != null)
            {
                DiamondPayItem payItem = DiamondPayConfig.Current.GetPayItem(expensiveId);
                if (payItem != null)
                {
                    return payItem.Grade;
                }
            }
            return -1;
        }
    }

    private bool AssetsReady
    {
        get
        {
            // Ready when the CoinSaleGiftBox bundle, looked up by its lowercased name, has no
            // missing assets.
            return !AssetBundleManager.Instance.HasMissingAssets(true, "CoinSaleGiftBox.ab".ToLower());
        }
    }

    #region IPromotion Implementation

    /// <summary>
    /// Init
    /// </summary>
    public void Init()
    {
        // Update is open
        IsOpen = GetCurrentGiftLeftTime() > 0;

        // Register callback
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);

    }

    /// <summary>
    /// Check once
    /// </summary>
    /// <param name="checkPoint"></param>
    /// <returns></returns>
    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // If check point is not main map or diamond shop, return closed.
        if (checkPoint != PromotionCheckPoint.MapScene && checkPoint != PromotionCheckPoint.DiamondShop)
        {
            return new PromotionCheckResult(false, false);
        } 

        // Check resources
        if (!AssetsReady && !_isDownloadingAssets)
        {
            // The first missing-asset check starts the download and reports closed; once the flag
            // is set, later checks proceed with assets missing, and CanShow then blocks only the
            // auto-pop.
            AssetBundleManager.Instance.DownloadMissingAssets(true, "CoinSaleGiftBox.ab".ToLower());
            _isDownloadingAssets = true;
            return new PromotionCheckResult(false, false);
        }
       
        // If current gift is not null, check & close
        if (CurrentGift != null)
        {
            // An expired gift has exactly 0 left, which CloseCurrentGift subtracts, so
            // _nextGiftTime stays as set when the gift opened.
            int giftLeftTime = GetCurrentGiftLeftTime();
            if (giftLeftTime <= 0)
            {
                CloseCurrentGift(giftLeftTime);
            }
        }

        // If gift is null, try to create one
        bool justOpen = false;
        if (CurrentGift == null)
        {
            // Get time stuffs
            long now = TimeUtil.GetUTCTimestamp(true);

            // Get item by logic
            DiamondPayItem newIap = null;
            // isSrUser users always take SrGiftLogic; others use the first-time rule until a gift
            // has set _nextGiftTime, then the next-time rule.
            if (ScientificRevenueManager.isSrUser)
            {
                newIap = SrGiftLogic();
            }
            else if (_nextGiftTime == 0)
            {
                newIap = FirstTimeGiftLogic();
            }
            else
            {
                newIap = NextTimeGiftLogic();
            }

            // A gift opens only if a candidate was found and CoinSaleGiftBoxPop.PriceAvailable
            // accepts it; otherwise CurrentGift stays null and the next check tries again.
            if (newIap != null && CoinSaleGiftBoxPop.PriceAvailable(newIap))
            {
                // Tags the user when a purchase happened since the previous gift started and
                // removes the tag otherwise, before the new window starts at now.
                string expensiveId = MTUnity.Singleton<GameManager>.Instance.User.GetExpensivestPurchaseRecord((int)_lastGiftTime, (int)now);
                if (expensiveId != null)
                {
                    ScientificRevenueManager.AddUserTag("PurchaseLastInterval");
                }
                else
                {
                    ScientificRevenueManager.RemoveUserTag("PurchaseLastInterval");
                }

                // Cache something
                _nextGiftTime = now + newIap.GetIntervalTime() + newIap.DurationTime;
                _costCoins = 0;
                _lastIap = newIap;

                _currentGift = newIap;
                _lastGiftTime =  now;

                Tracker.Instance.Track("giftBoxActive", newIap.iapId, newIap.iapKey);

                // Set flag
                justOpen = true;
            }
        }

        // Update open state
        IsOpen = GetCurrentGiftLeftTime() > 0;

        // Check to display gift box
        bool autoPop = false;
        // Auto-pop only for a gift created in this call, at the map check point, with assets
        // ready; the result pairs the open state with whether a box was shown.
        if (CanShow && justOpen && checkPoint == PromotionCheckPoint.MapScene)
        {
            autoPop = PopupPanelManager.Current.ShowSaleGiftBoxUI(CurrentGift, "AutoPop", true);
        }
        return new PromotionCheckResult(IsOpen, autoPop);
    }

    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null)
        {
            // Example: started at 1000 with duration 600, at 1500 this gives 100 and after 1600
            // stays 0; with no gift it is -1, so callers test for > 0.
            int passTime = (int)(TimeUtil.GetUTCTimestamp(true) - _lastGiftTime);
            return Mathf.Max(CurrentGift.DurationTime - passTime, 0);
        }
        return -1;
    }

    #endregion

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Check state
        if (result.code != PurchaseResult.RESULT_CODE_SUCCESS)
        {
            return;
        }

        string iapKey = result.iapKey;
        // Only a successful purchase of the current gift's iapId closes it early, and
        // CloseCurrentGift then shortens the wait for the next one.
        if (CurrentGift != null && iapKey == CurrentGift.iapId)
        {
            CloseCurrentGift();
        }
    }

    /// <summary>
    /// Builds a gift from the SR purchase settings once the wait, level and install-age gates pass;
    /// returns null otherwise or when no slot yields an item.
    /// </summary>
    private DiamondPayItem SrGiftLogic()
    {
        int levelStart = CommonConfig.FirstPromotionComeOutLevel;
        int purchasedGrade = PurchasedGrade;
        int now = (int)TimeUtil.GetUTCTimestamp(true);

        UserModel userModel = MTUnity.Singleton<GameManager>.Instance.User;
        // Whole days since install by integer division: 200000 seconds gives 2.
        int passedDays = (now - userModel.InstallTime) / 60 / 60 / 24;

        DiamondPayItem payItem = null;

        if (now > _nextGiftTime && userModel.CurrMaxLevel >= levelStart && passedDays >= CommonConfig.FirstPromotionComeOutDay)
        {
            ScientificRevenuePlugin.ScientificRevenuePurchase.PaymentWallSlot[] paymentWallSlotNNDeal = new ScientificRevenuePlugin.ScientificRevenuePurchase.PaymentWallSlot[] { };
            ScientificRevenuePlugin.ScientificRevenuePurchase.PaymentWallSlot[] paymentWallSlotDailyPromo = new ScientificRevenuePlugin.ScientificRevenuePurchase.PaymentWallSlot[] { };

            SRIAP SriapFromSRSetting = null;
            string slotName = string.Empty;

            // int.MinValue to int.MaxValue covers every recorded purchase, so this tests whether
            // the user ever bought anything.
            string expensiveId = MTUnity.Singleton<GameManager>.Instance.User.GetExpensivestPurchaseRecord(int.MinValue, int.MaxValue);

            // A user who never bought and never got a gift is offered the first NewNeighborDeal
            // slot; if that gives no item, the first DailyPromo slot is used instead.
            if (string.IsNullOrEmpty(expensiveId) && _nextGiftTime == 0 )
            {
                paymentWallSlotNNDeal = ScientificRevenueManager.GetSolts("NewNeighborDeal");
                if (paymentWallSlotNNDeal.Length > 0)
                {
                    SriapFromSRSetting = SrDataConfig.Instance.GetIap(paymentWallSlotNNDeal[0]);
                    slotName = "NewNeighborDeal";
                }
            }

            if (SriapFromSRSetting == null)
            {
                paymentWallSlotDailyPromo = ScientificRevenueManager.GetSolts("DailyPromo");
                if (paymentWallSlotDailyPromo.Length > 0)
                {
                    SriapFromSRSetting = SrDataConfig.Instance.GetIap(paymentWallSlotDailyPromo[0]);
                    slotName = "DailyPromo";
                }
            }

            if (SriapFromSRSetting != null)
            {
                // slotName records which slot produced the item.
                payItem = new DiamondPayItem(slotName, SriapFromSRSetting);
            }

        }

        return payItem;
    }

    /// <summary>
    /// Chooses the first gift from level, days since install, coin balance and PurchasedGrade; the
    /// later-day rule is tested before the earlier one, so a user past OtherPromotionComeOutDay
    /// never reaches the first-day rule.
    /// </summary>
    private DiamondPayItem FirstTimeGiftLogic()
    {
        int levelStart = CommonConfig.FirstPromotionComeOutLevel;
        int purchasedGrade = PurchasedGrade;
        int now = (int)TimeUtil.GetUTCTimestamp(true);
        UserModel userModel = MTUnity.Singleton<GameManager>.Instance.User;
        int passedDays = (now - userModel.InstallTime) / 60 / 60 / 24;
        DiamondPayItem payItem = null;
        if (userModel.CurrMaxLevel >= levelStart)
        {
            if (passedDays >= CommonConfig.OtherPromotionComeOutDay)
            {
                if (userModel.CashBase < CommonConfig.OtherPromotionComeOutCoins)
                {
                    // PurchasedGrade is -1 without a purchase, so only a grade-0 purchase takes
                    // the grade-0 item; any other value, -1 included, is passed to
                    // GetPayGiftItemNextGrace.
                    if (purchasedGrade == 0)
                    {
                        payItem = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false);
                    }
                    else
                    {
                        payItem = DiamondPayConfig.Current.GetPayGiftItemNextGrace(purchasedGrade);
                    }
                }
            }
            else if (passedDays >= CommonConfig.FirstPromotionComeOutDay)
            {
                // In the earlier window the grade-0 item needs both fewer coins than
                // FirstPromotionComeOutCoins and PurchasedGrade exactly 0.
                if (userModel.CashBase < CommonConfig.FirstPromotionComeOutCoins && purchasedGrade == 0)
                {
                    payItem = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false);
                }
            }
        }
        return payItem;
    }

    /// <summary>
    /// Once _nextGiftTime has passed, picks relative to the last item's Grade: next grade after a
    /// purchase in the window, same grade if coins were spent, otherwise the previous grade.
    /// </summary>
    private DiamondPayItem NextTimeGiftLogic()
    {
        DiamondPayItem payItem = null;
        int now = (int)TimeUtil.GetUTCTimestamp(true);
        if (now > _nextGiftTime)
        {
            int lastGrade = (_lastIap == null) ? 0 : _lastIap.Grade;
            if (PurchasedGrade >= 0)
            {
                payItem = DiamondPayConfig.Current.GetPayGiftItemNextGrace(lastGrade);
            }
            else if (_costCoins > 0)
            {
                if (lastGrade == 0)
                {
                    // With coins spent, a last grade of 0, or no last item, is lifted to grade 2.
                    lastGrade = 2;
                }
                payItem = DiamondPayConfig.Current.GetPayGiftItemByGrace(lastGrade, false);
            }
            else
            {
                payItem = DiamondPayConfig.Current.GetPayGiftItemPreviousGrace(lastGrade, false);
            }
        }

        if (payItem != null)
        {
            UserModel userModel = MTUnity.Singleton<GameManager>.Instance.User;
            // The pick is dropped unless CashBase is below the item's ComeOutCoins, so a user with
            // enough coins gets no gift on this check.
            if (userModel.CashBase < payItem.ComeOutCoins)
            {
                return payItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Closes the gift and moves _nextGiftTime earlier by the unused time, so the interval counts
    /// from the real close. Example: opened at 1000 with interval 3600 and duration 600 gives 5200;
    /// bought at 1200 with 400 left gives 4800, which is 3600 after the purchase. A negative
    /// argument means the left time is computed here.
    /// </summary>
    private void CloseCurrentGift(long leftTime = -1)
    {
        if (leftTime < 0)
        {
            leftTime = GetCurrentGiftLeftTime();
        }
        _nextGiftTime -= leftTime;
        _currentGift = null;
        IsOpen = false;
    }

    /// <summary>
    /// Reads back the keys SerializeToJson writes; _isOpen is not stored, so it is derived again by
    /// Init or the next CheckToOpen.
    /// </summary>
    public void DeserializeFromJson(MTUnity.Utils.MTJSONObject curJson, UserDataDeserializeType type)
    {
        if (curJson == null)
        {
            return;
        }

        // Only Local data is read. A missing or non-dictionary gift entry clears that field.
        if (type == UserDataDeserializeType.Local)
        {
            _nextGiftTime = curJson.GetLong("DiamondGift_NextGiftTime");
            _costCoins = curJson.GetInt("DiamondGift_CostCoin");

            MTUnity.Utils.MTJSONObject lastIap = curJson.Get("DiamondGift_lastIap");
            if (lastIap != null && lastIap.isDict)
            {
                _lastIap = new DiamondPayItem();
                _lastIap.DeserializeFromJson(lastIap);
            }
            else
            {
                _lastIap = null;
            }

            MTUnity.Utils.MTJSONObject currentIap = curJson.Get("DiamondGift_currentIap");
            if (currentIap != null && currentIap.isDict)
            {
                _currentGift = new DiamondPayItem();
                _currentGift.DeserializeFromJson(currentIap);
            }
            else
            {
                _currentGift = null;
            }
            _lastGiftTime = curJson.GetLong("DiamondGift_lastGiftTime");
        }
    }

    /// <summary>
    /// Item entries are written only when non-null, and DeserializeFromJson turns a missing entry
    /// back into null.
    /// </summary>
    public MTUnity.Utils.MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (type == UserDataSerializeType.Local)
        {
            MTUnity.Utils.MTJSONObject jsonData = MTUnity.Utils.MTJSONObject.CreateDict();
            jsonData.Set("DiamondGift_NextGiftTime", _nextGiftTime);
            jsonData.Set("DiamondGift_CostCoin", _costCoins);
            if (_lastIap != null)
            {
                jsonData.Set("DiamondGift_lastIap", _lastIap.SerializeToJson());
            }
            if (CurrentGift != null)
            {
                jsonData.Set("DiamondGift_currentIap", CurrentGift.SerializeToJson());
            }
            jsonData.Set("DiamondGift_lastGiftTime", _lastGiftTime);
            return jsonData;
        }
        // Types other than Local produce no data.
        return null;
    }

    /// <summary>
    /// Clears the gift history, so the next non-SR check goes through FirstTimeGiftLogic; with the
    /// gift gone IsOpen reads false at once through the time check, though no event fires until the
    /// flag is next assigned.
    /// </summary>
    public void Reset()
    {
        _nextGiftTime = 0;
        _costCoins = 0;
        _lastIap = null;
        _lastGiftTime = 0;
        _currentGift = null;
    }
}
