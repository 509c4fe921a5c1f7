using MTUnity;

/// <summary>
/// The panel for choosing a skin to edit. UpdateEditerSkinEvent tells (skin id, entry) whenever the
/// skin being edited changes; an empty id means none.
/// </summary>
public class SkinCustomizePanel : ContentUIBase<SkinCustomizePanel>
{
    public const string UpdateEditerSkinEvent = "SkinCustomizePanel.UpdateEditerSkinEvent";

    public SkinCustomizePanelEntry entry = SkinCustomizePanelEntry.Edit;

    private int _skinIndex = -1;

    /// <summary>
    /// Moves the panel to the skin at skinIndex, which becomes the skin being edited.
    /// </summary>
    public void MoveToSkin(int skinIndex)
    {
        _skinIndex = skinIndex;
        EventManager.ExecuteEvent<string, SkinCustomizePanelEntry>(UpdateEditerSkinEvent, skinIndex.ToString(), entry);
    }

    public override void Hide()
    {
        if (_skinIndex >= 0)
        {
            _skinIndex = -1;
            EventManager.ExecuteEvent<string, SkinCustomizePanelEntry>(UpdateEditerSkinEvent, string.Empty, entry);
        }
        base.Hide();
    }
}
