using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every popup panel. PopupPanelManager calls Show with the panel's anim info: the panel
/// activates, takes a box overlay and runs OnShowEffectStart; OnShowEffectDone follows when the
/// show effect ends (the next frame for PopupEffectType.NONE, EffectDuration seconds otherwise).
/// Hide runs OnHideEffectStart, then after the hide effect OnHideEffectDone; the panel then drops
/// its overlay and is deactivated, so the manager can show it again later. A panel counts as open
/// from Show until its hide is done.
/// </summary>
public class PopupPanel : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of every show and hide effect other than NONE.
    /// </summary>
    public const float EffectDuration = 0.3f;

    private enum PanelState
    {
        Hidden,
        Showing,
        Shown,
        Hiding,
    }

    public Transform mainContent;

    protected PopupPanelAnimInfo _popupPanelAnimInfo;

    [SerializeField]
    protected UIBoxOverlayInfo _uiBoxOverlayInfo = new UIBoxOverlayInfo();

    private PanelState _state = PanelState.Hidden;
    private Coroutine _effectRoutine;

    protected virtual void Awake()
    {
        if (mainContent == null)
        {
            mainContent = transform;
        }
        if (_uiBoxOverlayInfo == null)
        {
            _uiBoxOverlayInfo = new UIBoxOverlayInfo();
        }
    }

    /// <summary>
    /// A panel destroyed while open (its holder went away) is closed; UIBoxOverlay drops its box.
    /// </summary>
    protected virtual void OnDestroy()
    {
        _state = PanelState.Hidden;
    }

    /// <summary>
    /// True from Show until the hide is done.
    /// </summary>
    public bool IsShown()
    {
        return _state != PanelState.Hidden;
    }

    public bool IsHiding()
    {
        return _state == PanelState.Hiding;
    }

    public bool IsShowingOrHiding()
    {
        return _state == PanelState.Showing || _state == PanelState.Hiding;
    }

    /// <summary>
    /// Starts showing the panel with the given anim info (its data is what the panel's show code
    /// reads). A panel that closes itself from OnShowEffectStart gets no OnShowEffectDone.
    /// </summary>
    public void Show(PopupPanelAnimInfo animInfo)
    {
        StopEffect();
        _popupPanelAnimInfo = animInfo != null ? animInfo : new PopupPanelAnimInfo();
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        _state = PanelState.Showing;
        UIBoxOverlay.AddBox(this, _uiBoxOverlayInfo);

        PlayShowEffectSound();
        OnShowEffectStart();
        if (_state != PanelState.Showing)
        {
            return;
        }
        PopupEffectType effect = GetEffectTypeByWayType(_popupPanelAnimInfo.wayType);
        if (gameObject.activeInHierarchy)
        {
            _effectRoutine = StartCoroutine(RunShowEffect(effect));
        }
        else
        {
            FinishShow();
        }
    }

    public void Hide()
    {
        Hide(_popupPanelAnimInfo != null ? _popupPanelAnimInfo.wayType : PopupPanelWayType.Normal);
    }

    /// <summary>
    /// Starts hiding the panel; the way type is kept in the anim info for OnHideEffectDone. A
    /// panel already hiding or hidden is left alone.
    /// </summary>
    public void Hide(PopupPanelWayType wayType)
    {
        if (_state == PanelState.Hidden || _state == PanelState.Hiding)
        {
            return;
        }
        StopEffect();
        if (_popupPanelAnimInfo == null)
        {
            _popupPanelAnimInfo = new PopupPanelAnimInfo();
        }
        _popupPanelAnimInfo.wayType = wayType;
        _state = PanelState.Hiding;

        PlayHideEffectSound();
        OnHideEffectStart();
        if (_state != PanelState.Hiding)
        {
            return;
        }
        PopupEffectType effect = GetEffectTypeByWayType(wayType);
        if (gameObject.activeInHierarchy)
        {
            _effectRoutine = StartCoroutine(RunHideEffect(effect));
        }
        else
        {
            FinishHide();
        }
    }

    /// <summary>
    /// Ends a running hide at once (the manager uses it before showing the panel again).
    /// </summary>
    public void CompleteHide()
    {
        if (_state == PanelState.Hiding)
        {
            StopEffect();
            FinishHide();
        }
    }

    private IEnumerator RunShowEffect(PopupEffectType effect)
    {
        yield return WaitEffect(effect);
        _effectRoutine = null;
        FinishShow();
    }

    private IEnumerator RunHideEffect(PopupEffectType effect)
    {
        yield return WaitEffect(effect);
        _effectRoutine = null;
        FinishHide();
    }

    private IEnumerator WaitEffect(PopupEffectType effect)
    {
        if (effect == PopupEffectType.NONE)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(EffectDuration);
        }
    }

    private void FinishShow()
    {
        if (_state != PanelState.Showing)
        {
            return;
        }
        _state = PanelState.Shown;
        OnShowEffectDone();
    }

    private void FinishHide()
    {
        if (_state != PanelState.Hiding)
        {
            return;
        }
        OnHideEffectDone();
        // OnHideEffectDone may have shown the panel again.
        if (_state != PanelState.Hiding)
        {
            return;
        }
        _state = PanelState.Hidden;
        UIBoxOverlay.RemoveBox(this);
        gameObject.SetActive(false);
    }

    private void StopEffect()
    {
        if (_effectRoutine != null)
        {
            StopCoroutine(_effectRoutine);
            _effectRoutine = null;
        }
    }

    protected virtual void OnShowEffectStart()
    {
    }

    protected virtual void OnShowEffectDone()
    {
    }

    protected virtual void OnHideEffectStart()
    {
    }

    protected virtual void OnHideEffectDone()
    {
    }

    protected virtual void PlayShowEffectSound()
    {
    }

    protected virtual void PlayHideEffectSound()
    {
    }

    /// <summary>
    /// Escape is taken only while no show or hide effect runs.
    /// </summary>
    public virtual bool CanEscape()
    {
        return _state == PanelState.Shown;
    }

    /// <summary>
    /// A tap on the panel's shade does nothing by default.
    /// </summary>
    public virtual void BoxOverlayClick()
    {
    }

    protected virtual PopupEffectType GetEffectTypeByWayType(PopupPanelWayType wayType)
    {
        switch (wayType)
        {
            case PopupPanelWayType.Recover:
                return PopupEffectType.FADE;
            case PopupPanelWayType.SLIDE_UP:
                return PopupEffectType.SLIDE_UP;
            case PopupPanelWayType.SLIDE_DOWN:
                return PopupEffectType.SLIDE_DOWN;
            case PopupPanelWayType.SLIDE_LEFT:
                return PopupEffectType.SLIDE_LEFT;
            case PopupPanelWayType.SLIDE_RIGHT:
                return PopupEffectType.SLIDE_RIGHT;
            default:
                return PopupEffectType.JELLY;
        }
    }
}
