/*
 * Runs a two-step duck sale tied to the DailyEvent_Ducks activity and persists its progress in
 * PlayerPrefs under class-prefixed keys. Init picks the item without adopting a new activity id
 * and subscribes to activity-close and purchase events. CheckToOpen, at the map scene, re-picks
 * the item when none is held, refreshes IsOpen from the remaining time and may show a popup once
 * per day. Purchase state 0 offers the small item after a level of the activity has been played,
 * state 1 offers the larger item, and higher states offer nothing.
 */
using MTUnity;
using UnityEngine;

public class PromotionFindDucks : IPromotion
{
    /// <summary>
    /// Raised by the IsOpen setter with the new flag, only when it changes.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionFindDucks.StateChanged";

    /// <summary>
    /// First-stage product, offered at purchase state 0.
    /// </summary>
    private const string IAP_KEY_BABY_GIFT = "com.matchington.mansion.littleduck499";
    /// <summary>
    /// Second-stage product, offered once the first has been bought.
    /// </summary>
    private const string IAP_KEY_MAMA_GIFT = "com.matchington.mansion.motherduck1199";

    /// <summary>
    /// Config id of the activity the saved state belongs to; 0 means nothing recorded.
    /// </summary>
    private const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionFindDucks.LastActivityId";
    private const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionFindDucks.LastAutoPopupDate";
    /// <summary>
    /// Count of successful purchases in the recorded activity; it selects which item
    /// UpdateCurrentGift offers.
    /// </summary>
    private const string DATA_KEY_PURCHASE_STATE = "PromotionFindDucks.PurchaseState";

    private static PromotionFindDucks _instance;

    #region Config

    private DiamondPayItem _currentGift;

    private bool _isOpen = false;

    #endregion Config

    private PromotionFindDucks()
    {
    }

    public static PromotionFindDucks Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionFindDucks();
            }
            return _instance;
        }
    }

    public System.Type MapButtonType
    {
        get
        {
            return typeof(FindDucksGiftEntry);
        }
    }

    public System.Type GiftBoxType
    {
        get
        {
            return typeof(FindDucksGiftBox);
        }
    }

    public bool IsOpen
    {
        get
        {
            // Remaining time is checked on every read, so the promotion reads as closed after the
            // activity ends even if the flag is still true.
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

    public DiamondPayItem CurrentGift
    {
        get
        {
            return _currentGift;
        }
    }

    private bool AssetsReady
    {
        get
        {
            return ActivityManager.Instance != null && ActivityManager.Instance.GetIsResReady(ActivityType.DailyEvent_Ducks);
        }
    }

    public void Init()
    {
        // With init true a new activity id is not recorded, so GetCurrentGiftLeftTime returns -1
        // for it and IsOpen stays false until CheckToOpen records the id.
        UpdateCurrentGift(true);
        IsOpen = GetCurrentGiftLeftTime() > 0;
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // Any other check point returns closed with no popup and leaves all state untouched.
        if (checkPoint != PromotionCheckPoint.MapScene)
        {
            return new PromotionCheckResult(false, false);
        }

        // The item is only re-picked when none is held, so after a purchase clears it the next
        // map-scene check moves on to the next stage.
        if (CurrentGift == null)
        {
            UpdateCurrentGift(false);
        }

        // IsOpen is refreshed before the popup check because CheckToAutoPopup requires CanShow,
        // which reads IsOpen.
        IsOpen = GetCurrentGiftLeftTime() > 0;
        bool hasPopup = CheckToAutoPopup(checkPoint);

        return new PromotionCheckResult(this.IsOpen, hasPopup);
    }

    /// <summary>
    /// Returns the activity's remaining time truncated to int, or -1 when there is no item, no
    /// activity manager, the activity is not Started, or the stored id differs from the running
    /// config id.
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null && ActivityManager.Instance != null)
        {
            ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.DailyEvent_Ducks);
            if (status == ActivityStatus.Started)
            {
                int storedId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
                int activeId = ActivityManager.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).GetConfig().Id;
                if (storedId == activeId)
                {
                    return (int)ActivityManager.Instance.GetTimeLeft(ActivityType.DailyEvent_Ducks);
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// All three keys are deleted and saved together, then the item is dropped; IsOpen goes through
    /// its setter so listeners hear of the close only if it was open.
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
    /// On a new activity id (when init is false) the old state is wiped if an id was stored, and
    /// the new id is saved before the purchase state is read, so a new activity begins at stage 0
    /// with the small item.
    /// </summary>
    private void UpdateCurrentGift(bool init)
    {
        // Cleared first so every early return leaves no item on offer.
        _currentGift = null;

        if (ActivityManager.Instance == null)
        {
            return;
        }

        ActivityStatus status = ActivityManager.Instance.GetActivityStatus(ActivityType.DailyEvent_Ducks);
        if (status == ActivityStatus.Started)
        {
            int storedId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
            int activityId = ActivityManager.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).GetConfig().Id;
            if (storedId != activityId)
            {
                if (init)
                {
                    return;
                }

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
                // The small item waits until the activity's user model says a level has been
                // played; until then the item stays null and the promotion stays closed.
                bool isOncePlayedLevel = ActivityManager.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).isOncePlayedLevel;
                if (isOncePlayedLevel)
                {
                    _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_BABY_GIFT);
                }
            }
            else if (purchaseStage == 1)
            {
                // Stage 1 means the small item was bought, so the larger one follows; from stage 2
                // on nothing is offered.
                _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_MAMA_GIFT);
            }
        }
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (CanShow && checkPoint == PromotionCheckPoint.MapScene)
        {
            string lastDate = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE, string.Empty);
            // Icon plus UTC short date, so each item pops up at most once per UTC day and the
            // larger item can still pop up on the day the small one was bought.
            string today = CurrentGift.icon + System.DateTime.UtcNow.ToShortDateString();
            if (lastDate != today)
            {
                // The date is stored only after the popup manager reports the box shown, so a
                // refused popup is retried on the next check.
                if (PopupPanelManager.Current.ShowFindDucksGiftBox(CurrentGift, "AutoPop", true))
                {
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
        // Closing this activity wipes all stored progress, so the next activity starts again from
        // the small item.
        if (type == ActivityType.DailyEvent_Ducks)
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
        // E.g. at stage 0 buying the small item saves stage 1 and clears the item; the next
        // CheckToOpen re-picks and offers the larger item.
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
}
