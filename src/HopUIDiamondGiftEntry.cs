using MTUnity;

/// <summary>
/// Map button of the daily coin sale gift. It is shown while the promotion can show its gift and
/// opens the gift box when clicked.
/// </summary>
public class HopUIDiamondGiftEntry : MapButtonEntry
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

        if (PromotionDaily.Instance.CanShow != _isShown)
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        _isShown = PromotionDaily.Instance.CanShow;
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

        PromotionDaily promotion = PromotionDaily.Instance;
        if (promotion.CanShow)
        {
            PopupPanelManager.Current.ShowSaleGiftBoxUI(promotion.CurrentGift, "MapButton", false);
        }
    }
}
