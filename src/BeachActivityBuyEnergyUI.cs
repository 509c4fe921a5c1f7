/// <summary>
/// The beach party panel offering more shovels (energy); instance is the panel while it exists.
/// </summary>
public class BeachActivityBuyEnergyUI : PopupPanel
{
    public static BeachActivityBuyEnergyUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
