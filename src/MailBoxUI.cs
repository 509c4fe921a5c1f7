using UnityEngine;

/// <summary>
/// The open mailbox; current is set while it is open.
/// </summary>
public class MailBoxUI : MonoBehaviour
{
    public static MailBoxUI current { get; private set; }

    private void Awake()
    {
        current = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(current, this))
        {
            current = null;
        }
    }

    public void OnClose()
    {
        if (ReferenceEquals(current, this))
        {
            current = null;
        }
        Destroy(gameObject);
    }
}
