using UnityEngine;

/// <summary>
/// Click listener added to any object: Get returns the object's listener (adding one if needed),
/// and a click on the object calls onClick with the object.
/// </summary>
public class EventTriggerListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    /// <summary>
    /// The host's click (as it presses a Button) counts as a click too.
    /// </summary>
    private void Press()
    {
        OnPointerClick();
    }
}
