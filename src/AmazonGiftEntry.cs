using MTUnity;

/// <summary>
/// Map button of the Amazon gift card promotion. It is shown while the promotion can show its gift
/// and opens the gift box when clicked.
/// </summary>
public class AmazonGiftEntry : MapButtonEntry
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

        if (PromotionAmazonGift.Instance.CanShow != _isShown)
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        _isShown = PromotionAmazonGift.Instance.CanShow;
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

        PromotionAmazonGift promotion = PromotionAmazonGift.Instance;
        if (promotion.CanShow)
        {
            PopupPanelManager.Current.ShowAmazonGiftBox(promotion.CurrentGift, "MapButton", false);
        }
    }
}
