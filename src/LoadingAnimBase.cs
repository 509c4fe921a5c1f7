using UnityEngine;

/// <summary>
/// Base of the loading screen animations; LoadingAnimType names the one to play.
/// </summary>
public class LoadingAnimBase : MonoBehaviour
{
    public enum LoadingAnimType
    {
        MapSwitchAnim,
        LoadingAnim,
    }
}
