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

        UpdateView();
    }

    protected override void Update()
    {
        base.Update();

        if (PromotionFeature.Instance.CanShow != _isShown)
        {
            UpdateView();
        }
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
