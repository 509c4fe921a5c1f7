using UnityEngine;

/// <summary>
/// Base of the full-screen content UIs. Current is the open one of type T (set when it is made,
/// cleared when it closes).
/// </summary>
public class ContentUIBase<T> : MonoBehaviour where T : ContentUIBase<T>
{
    public static T Current { get; private set; }

    protected virtual void Awake()
    {
        Current = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(Current, this))
        {
            Current = null;
        }
    }

    /// <summary>
    /// Closes the UI.
    /// </summary>
    public virtual void Hide()
    {
        if (ReferenceEquals(Current, this))
        {
            Current = null;
        }
        Destroy(gameObject);
    }
}
