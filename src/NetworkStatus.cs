using UnityEngine;

/// <summary>
/// The device's network state, reached as MTUnity.Singleton&lt;NetworkStatus&gt;.Instance. The game
/// server answers in process here, so it is always reachable.
/// </summary>
public class NetworkStatus : MonoBehaviour
{
    /// <summary>
    /// Would show the no-network notice when offline; always connected here.
    /// </summary>
    public bool IsConnectivityWithFailedNotice()
    {
        return true;
    }
}
