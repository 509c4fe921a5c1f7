using UnityEngine.UI;

/// <summary>
/// Base of the top bar energy counters. The top bar's default one shows the user's unlimited
/// energy time while it runs, else the energy count, each less what delay infos hold back; an
/// activity puts its own view in its place (UserInfo.SetCurrEnergyPropertyView).
/// OnPramasChanged passes the top bar's flags.
/// </summary>
public class EnergyPropertyBaseView : PropertyView<EnergyStruct>
{
    public Text label;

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

    public override void UpdateView()
    {
        UserModel user = GameManager.Instance.User;
        if (user == null || label == null)
        {
            return;
        }
        int count = user.Energy;
        int time = user.UnlimitEnergyLeftTime;
        foreach (PropertyViewDelayInfo<EnergyStruct> info in DelayInfo)
        {
            if (!info.Check())
            {
                count -= info.Value.num;
                time -= info.Value.unlimitTime;
            }
        }
        label.text = time > 0 ? UserInfo.FormatUnlimitedTime(time) : count.ToString();
    }

    /// <summary>
    /// A tap on the counter; the default counter has nothing to open.
    /// </summary>
    public virtual void OnClick()
    {
    }
}
