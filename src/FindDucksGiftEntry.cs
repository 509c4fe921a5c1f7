using MTUnity;

/// <summary>
/// Map button of the find-ducks gift promotion. It is shown while the promotion can show its gift
/// and opens the gift box when clicked.
/// </summary>
public class FindDucksGiftEntry : MapButtonEntry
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

        if (PromotionFindDucks.Instance.CanShow != _isShown)
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        _isShown = PromotionFindDucks.Instance.CanShow;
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

        PromotionFindDucks promotion = PromotionFindDucks.Instance;
        if (promotion.CanShow)
        {
            PopupPanelManager.Current.ShowFindDucksGiftBox(promotion.CurrentGift, "MapButton", false);
        }
    }
}
