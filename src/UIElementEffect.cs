using System;
using UnityEngine;

/// <summary>
/// Show and hide animation of a UI element (a scale in or out over ActionDuration seconds).
/// IsShowAction / IsHideAction are true while that action runs; actionFinishCallback is called
/// with false when an action ends and with true when another action interrupts it (the flag of
/// the ending action still reads true during the call). With activeChange the element is
/// activated when it starts to show and deactivated when its hide ends.
/// </summary>
public class UIElementEffect : MonoBehaviour
{
    public const float ActionDuration = 0.3f;

    public Action<bool> actionFinishCallback;
    public bool activeChange;

    private bool _isShowAction;
    private bool _isHideAction;
    private float _timeLeft;
    private bool _selectable = true;

    public bool IsShowAction
    {
        get { return _isShowAction; }
    }

    public bool IsHideAction
    {
        get { return _isHideAction; }
    }

    public void ShowAnim()
    {
        InterruptAction();
        if (activeChange)
        {
            gameObject.SetActive(true);
        }
        _isShowAction = true;
        _timeLeft = ActionDuration;
    }

    /// <summary>
    /// Starts the hide and returns how long it takes.
    /// </summary>
    public float HideAnim()
    {
        InterruptAction();
        _isHideAction = true;
        _timeLeft = ActionDuration;
        return ActionDuration;
    }

    /// <summary>
    /// Stops any action without a callback and puts the element back in its shown state.
    /// </summary>
    public void Reset()
    {
        _isShowAction = false;
        _isHideAction = false;
        _timeLeft = 0f;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Whether the element answers taps (its default selected action).
    /// </summary>
    public void SetSelectable(bool selectable)
    {
        _selectable = selectable;
    }

    /// <summary>
    /// Runs the element's default selected action if it may be selected now: a selectable element
    /// that is not animating settles in its shown state.
    /// </summary>
    public void TryDefaultSelectedAction()
    {
        if (_selectable && !_isShowAction && !_isHideAction)
        {
            transform.localScale = Vector3.one;
        }
    }

    private void Update()
    {
        if (!_isShowAction && !_isHideAction)
        {
            return;
        }
        _timeLeft -= Time.deltaTime;
        if (_timeLeft > 0f)
        {
            return;
        }
        bool wasHide = _isHideAction;
        transform.localScale = wasHide ? Vector3.zero : Vector3.one;
        FinishAction(false);
        if (wasHide && activeChange)
        {
            gameObject.SetActive(false);
        }
    }

    private void InterruptAction()
    {
        if (_isShowAction || _isHideAction)
        {
            FinishAction(true);
        }
    }

    private void FinishAction(bool interrupted)
    {
        if (actionFinishCallback != null)
        {
            actionFinishCallback(interrupted);
        }
        _isShowAction = false;
        _isHideAction = false;
    }
}
