/*
 * Tracks a single-item sale promotion bound to the Apple_Feature_0801 activity and keeps its
 * progress in PlayerPrefs under keys prefixed with the class name. UpdateCurrentGift ties the
 * stored activity id to the running activity's config id and picks the pay item while nothing has
 * been bought. GetCurrentGiftLeftTime and IsOpen only report time while that id still matches. A
 * successful purchase of the current item raises the stored purchase state so the item is not
 * picked again, and Reset wipes the stored keys and the item together.
 */
using MTUnity;
using UnityEngine;

public class PromotionFeature : IPromotion
{
    /// <summary>
    /// Raised by the IsOpen setter with the new flag, only when the flag actually changes.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionFeature.StateChanged";

    /// <summary>
    /// Product id looked up in DiamondPayConfig for the offered item and matched against purchase
    /// results through the item's iapId.
    /// </summary>
    public const string IAP_KEY_GIFT = "com.matchington.mansion.summerprojectsale499";

    /// <summary>
    /// Config id of the activity the saved state belongs to; 0, the default when the key is absent,
    /// means no activity has been recorded.
    /// </summary>
    private const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionFeature.LastActivityId";
    private const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionFeature.LastAutoPopupDate";
    /// <summary>
    /// Number of successful purchases of the item within the recorded activity; only 0 lets
    /// UpdateCurrentGift pick the item.
    /// </summary>
    private const string DATA_KEY_PURCHASE_STATE = "PromotionFeature.PurchaseState";

    /// <summary>
    /// Created on first access to Instance; the private constructor leaves that property as the
    /// only way to get an instance.
    /// </summary>
    private static PromotionFeature _instance;

    private const bool PROMOTION_ENABLED = false;

    #region Config

    /// <summary>
    /// Item on offer, or null when no activity runs, the stored id does not match on init, or the
    /// item has been bought.
    /// </summary>
    private DiamondPayItem _currentGift;

    private bool _isOpen = false;

    #endregion Config

    private PromotionFeature()
    {
    }

    public static PromotionFeature Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionFeature();
            }
            return _instance;
        }
    }

    public System.Type MapButtonType
    {
        get
        {
            return typeof(FeatureGiftEntry);
        }
    }

    public System.Type GiftBoxType
    {
        get
        {
            return typeof(CoinSaleFeatureGiftBoxPop);
        }
    }

    public bool IsOpen
    {
        get
        {
            // Both the stored flag and positive remaining time are required, so the promotion
            // reads as closed once the activity time runs out even if the flag was never cleared.
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }

        private set
        {
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent<bool>(EVENT_STATE_CHANGED, _isOpen);
            }
        }
    }

    public bool CanShow
    {
        get
        {
            return IsOpen && AssetsReady;
        }
    }

    private bool AssetsReady
    {
        get
        {
            return ActivityManager.Instance != null && ActivityManager.Instance.GetIsResReady(ActivityType.Apple_Feature_0801);
        }
    }

    public DiamondPayItem CurrentGift
    {
        get
        {
            return _currentGift;
        }
    }

    public void Init()
    {
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        return new PromotionCheckResult(false, false);
    }

    /// <summary>
    /// Returns the activity's remaining time truncated to int, or -1 when there is no item, no
    /// activity manager, the activity is not Started, or the stored id differs from the config id;
    /// a stored 0 against config id 7 gives -1 until 7 is recorded.
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null && ActivityManager.Instance != null)
        {
            ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.Apple_Feature_0801);
            if (status == ActivityStatus.Started)
            {
                int storedId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
                int activeId = ActivityManager.Instance.GetController<IOSFeaturePromotionController>(ActivityType.Apple_Feature_0801).GetConfig().Id;
                if (storedId == activeId)
                {
                    return (int)ActivityManager.Instance.GetTimeLeft(ActivityType.Apple_Feature_0801);
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// All three keys are deleted and saved in one go, then the item is dropped; IsOpen is set
    /// through its setter so listeners hear about the close only if it was open.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_ACTIVITY_ID);
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_AUTO_POPUP_DATE);
        PlayerPrefs.DeleteKey(DATA_KEY_PURCHASE_STATE);
        PlayerPrefs.Save();

        _currentGift = null;
        IsOpen = false;
    }

    /// <summary>
    /// With init true a mismatched stored id leaves the item null and records nothing; otherwise
    /// the old activity's state is wiped and the new id stored before the purchase state is read,
    /// so a new activity always starts at purchase state 0.
    /// </summary>
    private void UpdateCurrentGift(bool init)
    {
        // Cleared first so every early return leaves no item on offer.
        _currentGift = null;

        if (ActivityManager.Instance == null)
        {
            return;
        }

        ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.Apple_Feature_0801);
        if (status == ActivityStatus.Started)
        {
            int storedId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
            int activityId = ActivityManager.Instance.GetController<IOSFeaturePromotionController>(ActivityType.Apple_Feature_0801).GetConfig().Id;
            if (storedId != activityId)
            {
                if (init)
                {
                    return;
                }

                // A stored 0 means no earlier activity was recorded, so there is nothing to wipe.
                if (storedId != 0)
                {
                    Reset();
                }

                PlayerPrefs.SetInt(DATA_KEY_LAST_ACTIVITY_ID, activityId);
                PlayerPrefs.Save();
            }

            int purchaseStage = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
            if (purchaseStage == 0)
            {
                _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
            }
        }
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (CanShow && checkPoint == PromotionCheckPoint.MapScene)
        {
            string lastDate = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE, string.Empty);
            // The key joins the item icon with the UTC short date, so the popup appears at most
            // once per UTC day for a given icon.
            string today = CurrentGift.icon + System.DateTime.UtcNow.ToShortDateString();
            if (lastDate != today)
            {
                UserModel user = GameManager.Instance.User;
                if (user != null && user.CurrMaxLevel >= 18)
                {
                    // The date is saved only when the popup manager reports the popup shown, so a
                    // refused popup is tried again on the next check.
                    if (PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(CurrentGift, "AutoPop", true))
                    {
                        PlayerPrefs.SetString(DATA_KEY_LAST_AUTO_POPUP_DATE, today);
                        PlayerPrefs.Save();
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Apple_Feature_0801)
        {
            Reset();
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        if (result.code != STORE_PAY_CODE.BC_SUCCESS)
        {
            return;
        }

        string key = result.iapKey;
        // Only a successful result for the current item's iapId counts; the raised stage is saved
        // before the item is cleared, so UpdateCurrentGift will not offer it again in this
        // activity.
        if (CurrentGift != null && key == CurrentGift.iapId)
        {
            int purchaseStage = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
            ++purchaseStage;

            PlayerPrefs.SetInt(DATA_KEY_PURCHASE_STATE, purchaseStage);
            PlayerPrefs.Save();

            _currentGift = null;
            IsOpen = false;
        }
    }

    /// <summary>
    /// Shows the sale popup for the configured item directly, with no activity, time, level or date
    /// checks and with false instead of the auto popup's true.
    /// </summary>
    public void CheatPopup()
    {
        var item = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(item, "Cheat", false);
    }
}
