using UnityEngine;

/// <summary>
/// The mailbox button on the map. Show and Hide put its content on and off screen; the entry
/// itself stays so story events can find it again.
/// </summary>
public class HopUIMailBoxEntry : MonoBehaviour
{
    public GameObject content;

    public void Show()
    {
        if (content != null)
        {
            content.SetActive(true);
        }
    }

    /// <summary>
    /// isGameEvent: hidden by a story event rather than by the map UI.
    /// </summary>
    public void Hide(bool isGameEvent)
    {
        if (content != null)
        {
            content.SetActive(false);
        }
    }
}
