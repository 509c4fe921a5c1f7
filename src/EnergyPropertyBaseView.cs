/// <summary>
/// Base of the top bar energy counters. The top bar's default one stands for the level-play
/// energy, which this part does not hold, so it draws nothing; an activity puts its own view in
/// its place (UserInfo.SetCurrEnergyPropertyView). OnPramasChanged passes the top bar's flags.
/// </summary>
public class EnergyPropertyBaseView : PropertyView<EnergyStruct>
{
    /// <summary>
    /// showPlus: the buy button is shown; show: the counter is shown (wasShown: it was before).
    /// A counter that comes into view is redrawn; the buy button is the activity view's own.
    /// </summary>
    public void OnPramasChanged(bool showPlus, bool show, bool wasShown)
    {
        if (show && !wasShown)
        {
            UpdateView();
        }
    }

    /// <summary>
    /// A tap on the counter; the default counter has nothing to open.
    /// </summary>
    public virtual void OnClick()
    {
    }
}
