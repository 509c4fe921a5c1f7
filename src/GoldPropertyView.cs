using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar gold counter: the user's cash minus the amounts still held back by delay infos.
/// </summary>
public class GoldPropertyView : PropertyView<int>
{
    public Text label;

    public override void UpdateView()
    {
        UserModel user = GameManager.Instance.User;
        if (user == null || label == null)
        {
            return;
        }
        int cash = user.Cash;
        foreach (PropertyViewDelayInfo<int> info in DelayInfo)
        {
            if (!info.Check())
            {
                cash -= info.Value;
            }
        }
        label.text = cash.ToString();
    }

    /// <summary>
    /// Lets every held amount show now.
    /// </summary>
    public void ClearDelayValues()
    {
        ClearDelayInfo();
    }
}
