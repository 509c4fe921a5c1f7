/*
 * Tracks a one-time purchasable gift tied to the feature_promotion_amazon activity, keeping its
 * progress in PlayerPrefs rather than in serialized user data. The gift counts as open only while
 * _isOpen is set, a gift item is held, the activity has Started and the activity id saved in
 * PlayerPrefs matches the running config's id. UpdateCurrentGift adopts a new activity id and
 * loads the gift unless a purchase was recorded; OnPurchaseResult records a purchase and closes
 * the gift; Reset wipes the saved keys. Changes of the open flag are broadcast through
 * EVENT_STATE_CHANGED.
 */
using MTUnity;
using System;
using UnityEngine;

public class PromotionAmazonGift : IPromotion
{
    public const string EVENT_STATE_CHANGED = "PromotionAmazonGift.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.amazongiftcard4999";

    private const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionAmazonGift.LastActivityId";
    private const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionAmazonGift.LastAutoPopupDate";
    private const string DATA_KEY_PURCHASE_STATE = "PromotionAmazonGift.PurchaseState";

    /// <summary>
    /// Created lazily by Instance; the private constructor keeps this the only instance.
    /// </summary>
    private static PromotionAmazonGift _instance;

    private const bool PROMOTION_ENABLED = false;

    private DiamondPayItem _currentGift;
    /// <summary>
    /// Raw flag behind IsOpen; the getter also demands remaining time, so it can stay true after
    /// the activity time has run out.
    /// </summary>
    private bool _isOpen;
    
    private PromotionAmazonGift()
    {
    }

    public static PromotionAmazonGift Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionAmazonGift();
            }
            return _instance;
        }
    }

    public Type MapButtonType 
    {
        get { return typeof(AmazonGiftEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof(AmazonGiftBox); }
    }

    public bool IsOpen
    {
        get { return _isOpen && GetCurrentGiftLeftTime() > 0; }
        private set
        {
            // The event fires only on a real change and carries the new value; assigning the same
            // value again raises nothing.
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED, _isOpen);
            }
        }
    }

    public bool CanShow
    {
        get
        {
            // CanShow implies CurrentGift is non-null, because GetCurrentGiftLeftTime returns -1
            // without a gift.
            return IsOpen && AssetsReady;
        }
    }

    public DiamondPayItem CurrentGift
    {
        get { return _currentGift; }
    }

    private bool AssetsReady
    {
        get { return ActivityManager.Instance != null && ActivityManager.Instance.GetIsResReady(ActivityType.feature_promotion_amazon); }
    }
    #region IPromotion Implementation

    /// <summary>
    /// Init
    /// </summary>
    public void Init() { }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // Whatever the check point, both result flags are false; PromotionDaily fills the same
        // pair with its open state and whether it auto-popped.
        return new PromotionCheckResult(false, false);
    }

    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null && ActivityManager.Instance != null)
        {
            ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.feature_promotion_amazon);
            if (status == ActivityStatus.Started)
            {
                // PlayerPrefs.GetInt yields 0 for a missing key, so before any id is stored this
                // compares the config id against 0.
                int lastId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID);
                int currentId = ActivityManager.Instance.GetController<AmazonFeaturePromotionController>(ActivityType.feature_promotion_amazon).GetConfig().Id;
                if (lastId == currentId)
                {
                    return (int)ActivityManager.Instance.GetTimeLeft(ActivityType.feature_promotion_amazon);
                }
            }
        }
        return -1;
    }

    #endregion

    /// <summary>
    /// Deletes all three saved keys and drops the gift; the IsOpen setter then raises
    /// EVENT_STATE_CHANGED only if the flag was still set.
    /// </summary>
    public void Reset()
    {
        // Reset ui states
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_ACTIVITY_ID);
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_AUTO_POPUP_DATE);
        PlayerPrefs.DeleteKey(DATA_KEY_PURCHASE_STATE);
        PlayerPrefs.Save();
        
        // Handle gift & is open
        _currentGift = null;
        IsOpen = false;
    }

    private void UpdateCurrentGift(bool init)
    {
        // Reset current gift & is open
        _currentGift = null;

        // If no manager, stop
        if (ActivityManager.Instance == null)
        {
            return;
        }

        // Get status
        ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.feature_promotion_amazon);
        if (status == ActivityStatus.Started)
        {
            // Reset something if needed
            int lastId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID);
            int currentId = ActivityManager.Instance.GetController<AmazonFeaturePromotionController>(ActivityType.feature_promotion_amazon).GetConfig().Id;
            // New activity id: with init true the method stops with no gift and stores nothing;
            // otherwise a stored non-zero id triggers Reset, which also clears the purchase count,
            // and the new id is saved. Example: stored 0, current 7, init false gives no Reset,
            // saves 7, then loads the gift.
            if (lastId != currentId)
            {
                if (init)
                {
                    return;
                }
                else if (lastId != 0)
                {
                    Reset();
                }
                PlayerPrefs.SetInt(DATA_KEY_LAST_ACTIVITY_ID, currentId);
                PlayerPrefs.Save();
            }

            // Check purchase state, gift could only be purchased for once
            int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE);
            // OnPurchaseResult bumps this counter, so after one purchase it reads 1 and no gift is
            // loaded until Reset deletes the key.
            if (purchaseState == 0)
            {
                _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
            }
        }
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        // If can show and is main map
        if (CanShow && checkPoint == PromotionCheckPoint.MapScene)
        {
            // Check last date first
            string lastDate = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE);
            // The stamp joins the gift's icon with today's UTC short date, so a new day or a
            // different gift icon allows another popup.
            string today = CurrentGift.icon + DateTime.UtcNow.ToShortDateString();
            if (lastDate != today)
            {
                // Get panel
                bool shown = PopupPanelManager.Current.ShowAmazonGiftBox(CurrentGift, "AutoPop", true);
                if (shown)
                {
                    // Saved only when the box was really shown, so a refused popup is tried again
                    // on the next map check.
                    PlayerPrefs.SetString(DATA_KEY_LAST_AUTO_POPUP_DATE, today);
                    PlayerPrefs.Save();
                    return true;
                }
            }
        }
        return false;
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.feature_promotion_amazon)
        {
            Reset();
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Not succeeded, return
        if (result.code != PurchaseResult.RESULT_CODE_SUCCESS)
        {
            return;
        }

        // Get iap key and compare
        string iapKey = result.iapKey;
        // Only a successful purchase of the current gift counts; failures and other products leave
        // every state untouched.
        if (CurrentGift != null && iapKey == CurrentGift.iapId)
        {
            int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE) + 1;
            PlayerPrefs.SetInt(DATA_KEY_PURCHASE_STATE, purchaseState);
            PlayerPrefs.Save();
            _currentGift = null;
            // With the gift cleared, GetCurrentGiftLeftTime returns -1, so IsOpen reads false
            // until a gift is loaded again.
            IsOpen = false;
        }
    }
}
