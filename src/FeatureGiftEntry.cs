using MTUnity;

/// <summary>
/// Map button of the feature sale promotion. It is shown while the promotion can show its gift and
/// opens the gift box when clicked.
/// </summary>
public class FeatureGiftEntry : MapButtonEntry
{
    private bool _isShown;

    protected override void Awake()
    {
        base.Awake();

        EventManager.RegisterEvent<bool>(PromotionFeature.EVENT_STATE_CHANGED, OnStateChanged);
        UpdateView();
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<bool>(PromotionFeature.EVENT_STATE_CHANGED, OnStateChanged);
    }

    /// <summary>
    /// A hidden entry is inactive and gets no Update, so opening is heard through the state event;
    /// the gift running out while shown is caught here.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (_isShown && !PromotionFeature.Instance.CanShow)
        {
            UpdateView();
        }
    }

    private void OnStateChanged(bool isOpen)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        _isShown = PromotionFeature.Instance.CanShow;
        if (_isShown)
        {
            Show();
        }
        else
        {
            Hide(false);
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        PromotionFeature promotion = PromotionFeature.Instance;
        if (promotion.CanShow)
        {
            PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(promotion.CurrentGift, "MapButton", false);
        }
    }
}
