using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward item: its icon and its count.
/// </summary>
public class SystemAwardItemView : MonoBehaviour
{
    public Image icon;
    public Text numText;

    public void UpdateView(SystemAwardItem item)
    {
        if (icon != null)
        {
            icon.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
        }
        if (numText != null)
        {
            numText.text = "x" + item.num;
        }
    }
}
