using UnityEngine;

/// <summary>
/// The level-end reward panel: its "tap to continue" text shows while the rewards wait for a tap,
/// and Hide closes the panel.
/// </summary>
public class UILevelReward : MonoBehaviour
{
    public GameObject continueText;

    public void ShowContinueText(bool show)
    {
        if (continueText != null)
        {
            continueText.SetActive(show);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
