using System.Collections;
using MTUnity;
using UnityEngine;

/// <summary>
/// Base of the map's HUD screens. Hiding one can hand the map to another environment status
/// and start a cutscene once the hide is over.
/// </summary>
public class MapUIBase : MonoBehaviour
{
    protected virtual void Awake()
    {
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    protected virtual void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    /// <summary>
    /// The screen follows the map status: shown in the statuses it belongs to, hidden in the
    /// others.
    /// </summary>
    public virtual void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        if (IsShownIn(status) && !IsActive())
        {
            Show();
        }
        else if (!IsShownIn(status) && IsActive())
        {
            Hide(HopEnvStatus.None, string.Empty, CutsceneStartType.Event);
        }
    }

    // The base is the home map's screen: it shows outside the beach party map.
    protected virtual bool IsShownIn(HopEnvStatus status)
    {
        return status != HopEnvStatus.BeachPartyMap;
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        Hide(0f, status, cutscene, type);
    }

    /// <summary>
    /// After delay seconds the screen hides, the map takes status and cutscene (a prefab path, or
    /// empty for none) starts.
    /// </summary>
    protected void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        if (delay > 0f && gameObject.activeInHierarchy)
        {
            StartCoroutine(HideAfter(delay, status, cutscene, type));
        }
        else
        {
            DoHide(status, cutscene, type);
        }
    }

    private IEnumerator HideAfter(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        yield return new WaitForSeconds(delay);
        DoHide(status, cutscene, type);
    }

    private void DoHide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        gameObject.SetActive(false);
        if (HopEnvController.Current != null && status != HopEnvStatus.None)
        {
            HopEnvController.Current.Status = status;
        }
        if (!string.IsNullOrEmpty(cutscene))
        {
            CutsceneManager.Current.Play(cutscene, type);
        }
    }
}
