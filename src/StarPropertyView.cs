using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar star counter: the user's stars minus the amounts still held back by delay infos.
/// </summary>
public class StarPropertyView : PropertyView<int>
{
    public Text label;

    public override void UpdateView()
    {
        UserModel user = GameManager.Instance.User;
        if (user == null || user.StarInfo == null || label == null)
        {
            return;
        }
        int star = user.StarInfo.Star;
        foreach (PropertyViewDelayInfo<int> info in DelayInfo)
        {
            if (!info.Check())
            {
                star -= info.Value;
            }
        }
        label.text = star.ToString();
    }
}
