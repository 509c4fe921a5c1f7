/*
 * Shows the piggy-bank ("save money") activity box: the money saved so far as a number and a
 * progress bar, a countdown, a pig animation chosen by the fill level, and a buy button. The box
 * also listens for purchases. Buy goes through the controller's BreakSavePot, which may ask the
 * player to confirm first, and then starts the in-app purchase with this box as listener.
 * OnPurchaseStarted and OnPurchaseFinished swap the button text for a spinning loader, lock the
 * buttons, and then restore them. The isBuying flag blocks a second buy and blocks closing while a
 * purchase is in flight.
 */
using UnityEngine;
using UnityEngine.UI;
using MTUnity;
using MTUnity.Purchase;
using Spine.Unity;

public class SaveMoneyActivityBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public const string LANGUAGE_KEY_DESC1 = "DailyEvent_SaveMoney_Content1";
    public const string LANGUAGE_KEY_DESC2 = "DailyEvent_SaveMoney_Content2";
    public const string PIG_ANIM_STILL_1 = "still_1";
    public const string PIG_ANIM_STILL_2 = "still_2";
    public const string PIG_ANIM_STILL_3 = "still_3";
    public const string PIG_ANIM_STILL_4 = "still_4";
    public const string PIG_ANIM_STILL_5 = "still_5";

    [SerializeField]
    private Text _time;
    [SerializeField]
    private Text _desc;
    [SerializeField]
    private GameObject _buyBlue;
    [SerializeField]
    private Text _buyBlueText;
    [SerializeField]
    private Transform _buyBlueLoading;
    [SerializeField]
    private GameObject _buyNormal;
    [SerializeField]
    private Text _buyNormalText;
    [SerializeField]
    private Transform _buyNormalLoading;
    [SerializeField]
    private SkeletonGraphic _pigAnim;
    [SerializeField]
    private GameObject _fullTip;
    [SerializeField]
    private GameObject _moneyTip;
    [SerializeField]
    private Text _moneyNum;
    [SerializeField]
    private GameObject _progressObj;
    [SerializeField]
    private Image _progressBar;
    /// <summary>
    /// The y position the money tip reaches when the bank is full. The tip moves linearly from 0 up
    /// to this value.
    /// </summary>
    [SerializeField]
    private float _moneyTipYMax = 370f;

    private bool isAutoShow = false;
    private IAPItem _iapItem = null;
    private double _lastTimeLeft;

    /// <summary>
    /// Set from the moment Buy is pressed until the confirm box is dismissed or the purchase
    /// finishes. While it is set, Close and Buy do nothing.
    /// </summary>
    private bool isBuying = false;

    /// <summary>
    /// Degrees per second. Update rotates the loader by the negative of this, so the default spins
    /// it clockwise about z at one turn per second.
    /// </summary>
    public Vector3 loadingRotateSpeed = new Vector3(0, 0, 360);

    void UpdateMoneyProgress()
    {
        // Dividing by 1f makes the division floating point. With money 3000 and MONEY_FULL 6000,
        // rate is 0.5 and the tip sits at 185 with the default max of 370. Money at or above full
        // caps the rate at 1.
        float rate = Mathf.Min(1f, controller.GetMoney() / 1f / SaveMoneyActivityController.MONEY_FULL);
        _progressBar.fillAmount = rate;
        RectTransform tipRect = _moneyTip.GetComponent<RectTransform>();
        tipRect.anchoredPosition = new Vector2(tipRect.anchoredPosition.x, _moneyTipYMax * rate);
    }

    private SaveMoneyActivityController controller
    {
        get
        {
            // Looked up on every access, so it returns null as soon as the activity is no longer
            // available.
            return MTUnity.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney);
        }
    }

    private SaveMoneyActivityUserModel activityUserModel
    {
        get
        {
            return (SaveMoneyActivityUserModel)MTUnity.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_SaveMoney).GetUserModel();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        MTUnity.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

        // The anim data must be a bool here. It records whether the box was opened automatically,
        // and Close and Buy pass it to tracking.
        isAutoShow = (bool)_popupPanelAnimInfo.data;
        if (controller == null)
        {
            return;
        }
        _iapItem = IAPConfig.Current.GetIAPItemByKey(SaveMoneyActivityController.IAP_KEY); 
        _moneyNum.text = controller.GetMoney().ToString();
        _time.text = UserInfo.FormatUnlimitedTime((int)activityUserModel.timeLeft);
        _buyNormalText.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        _buyBlueText.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        UpdateMoneyProgress();

        // The blue button is shown only while money is below the minimum. Both higher states show
        // the normal button, and only Full also shows the full tip and the second description.
        SaveMoneyState state = controller.GetSaveMoneyState();
        if (state == SaveMoneyState.Full)
        {
            _desc.text = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_DESC2);
            _buyNormal.SetActive(true);
            _buyBlue.SetActive(false);
            _fullTip.SetActive(true);
        }
        else if (state == SaveMoneyState.ReceiveMininumButNotFull)
        {
            _desc.text = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_DESC1);
            _buyNormal.SetActive(true);
            _buyBlue.SetActive(false);
            _fullTip.SetActive(false);
        }
        else
        {
            _desc.text = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_DESC1);
            _buyNormal.SetActive(false);
            _buyBlue.SetActive(true);
            _fullTip.SetActive(false);
        }

        // The pig clip defaults to still_1, which covers state1 and any state not listed below.
        string anim = PIG_ANIM_STILL_1;
        switch (controller.GetSaveMoneyPigState())
        {
            case SaveMoneyPigState.state5:
                anim = PIG_ANIM_STILL_5;
                break;
            case SaveMoneyPigState.state4:
                anim = PIG_ANIM_STILL_4;
                break;
            case SaveMoneyPigState.state3:
                anim = PIG_ANIM_STILL_3;
                break;
            case SaveMoneyPigState.state2:
                anim = PIG_ANIM_STILL_2;
                break;
        }
        _pigAnim.AnimationState.SetAnimation(0, anim, false);
    }

    protected override void OnHideEffectStart()
    {
        MTUnity.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        base.OnHideEffectStart();
    }

    void Update()
    {
        // The timer label is rewritten only when timeLeft changes. _lastTimeLeft starts at 0, so
        // the first non-zero value is always written.
        if (controller != null && _lastTimeLeft != activityUserModel.timeLeft)
        {
            _time.text = UserInfo.FormatUnlimitedTime((int)activityUserModel.timeLeft);
            _lastTimeLeft = activityUserModel.timeLeft;
        }

        // Only a loader that is currently shown is spun. OnPurchaseStarted and OnPurchaseFinished
        // toggle it.
        if (_buyNormalLoading != null && _buyNormalLoading.gameObject.activeSelf)
        {
            _buyNormalLoading.Rotate(-Time.deltaTime * loadingRotateSpeed);
        }
        if (_buyBlueLoading != null && _buyBlueLoading.gameObject.activeSelf)
        {
            _buyBlueLoading.Rotate(-Time.deltaTime * loadingRotateSpeed);
        }
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.DailyEvent_SaveMoney && this.gameObject.activeInHierarchy && !IsHiding())
        {
            PopupPanelManager.Current.HideSaveMoneyActivityBox(this);
        }
    }

    public void Close()
    {
        if (isBuying)
        {
            return;
        }

        Tracker.Instance.TrackPiggyBankPanel(2, isAutoShow ? 0 : 1);
        PopupPanelManager.Current.HideSaveMoneyActivityBox(this);
    }

    public void Buy()
    {
        if (isBuying)
        {
            return;
        }

        isBuying = true;
        // isBuying is set before the confirm step, so repeated taps while the confirm box is up
        // are ignored. The cancel and close callbacks clear it again. No escape callback is
        // passed, so escaping the confirm box falls back to the close callback.
        Tracker.Instance.TrackPiggyBankPanel(1, isAutoShow ? 0 : 1);
        controller.BreakSavePot(1, () =>
        {
            MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.SaveMoneyActivityBox.ToString(), this);
        }, ()=> {
            isBuying = false;
        }, () => {
            isBuying = false;
        });
    }

    private void SetButtonInteractable(bool interactable)
    {
        // Every HighLightButton under the box is toggled, not only the buy buttons, so close is
        // locked during a purchase as well.
        HighLightButton[] buttons = this.GetComponentsInChildren<HighLightButton>();

        if (buttons != null)
        {
            for (int j = 0; j < buttons.Length; j++)
            {
                buttons[j].interactable = interactable;
            }
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // The listener may be told about any item, so events for other IAP ids are ignored.
        if (_iapItem == null || _iapItem.iapID != key)
        {
            return;
        }

        isBuying = true;
        // Only the button that OnShowEffectStart made visible swaps its price text for the loader.
        if (_buyNormal.activeSelf)
        {
            _buyNormalText.gameObject.SetActive(false);
            _buyNormalLoading.gameObject.SetActive(true);
        }
        if (_buyBlue.activeSelf)
        {
            _buyBlueText.gameObject.SetActive(false);
            _buyBlueLoading.gameObject.SetActive(true);
        }
        SetButtonInteractable(false);
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        if (_iapItem == null || _iapItem.iapID != key)
        {
            return;
        }

        // isBuying is cleared before Close is called below, because Close returns early while a
        // purchase is in flight.
        isBuying = false;
        if (_buyNormal.activeSelf)
        {
            _buyNormalText.gameObject.SetActive(true);
            _buyNormalLoading.gameObject.SetActive(false);
        }
        if (_buyBlue.activeSelf)
        {
            _buyBlueText.gameObject.SetActive(true);
            _buyBlueLoading.gameObject.SetActive(false);
        }
        SetButtonInteractable(true);
        // A prompt is shown for every result. The box itself stays open only after Cancel or
        // Failed, so the player can try again.
        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem.iapID));
        if (result != MTPurchaseResult.Cancel && result != MTPurchaseResult.Failed)
        {
            Close();
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        Close();
        return true;
    }
}
