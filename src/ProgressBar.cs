/*
 * Drives an Image's fillAmount from a current value over a maximum. A tween keeps its start,
 * target and elapsed time, and each frame Update advances and lerps that time. At the end it snaps
 * through SetValueImmedia, then runs the saved callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled to CurrValue / MaxValue. SetValueTween moves the value over TweenDuration seconds
/// and then calls its callback; a bar that is not active jumps to the value and calls back at
/// once.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public const float TweenDuration = 0.5f;

    public Image fillImage;

    private float _maxValue = 1f;
    private float _currValue;
    private float _tweenFrom;
    private float _tweenTo;
    /// <summary>
    /// A negative time means no tween is running, so Update returns at once.
    /// </summary>
    private float _tweenTime = -1f;
    private Action _onTweenDone;

    public float MaxValue
    {
        get { return _maxValue; }
        set
        {
            _maxValue = value;
            UpdateFill();
        }
    }

    public float CurrValue
    {
        get { return _currValue; }
    }

    public void SetValueImmedia(float value)
    {
        _tweenTime = -1f;
        _onTweenDone = null;
        _currValue = value;
        UpdateFill();
    }

    public void SetValueTween(float value, Action onDone)
    {
        if (!gameObject.activeInHierarchy)
        {
            SetValueImmedia(value);
            if (onDone != null)
            {
                onDone();
            }
            return;
        }
        _tweenFrom = _currValue;
        _tweenTo = value;
        _tweenTime = 0f;
        _onTweenDone = onDone;
    }

    private void Update()
    {
        if (_tweenTime < 0f)
        {
            return;
        }
        _tweenTime += Time.deltaTime;
        if (_tweenTime < TweenDuration)
        {
            // For example, a tween from 0 to 10 at 0.25 seconds gives 5.
            _currValue = Mathf.Lerp(_tweenFrom, _tweenTo, _tweenTime / TweenDuration);
            UpdateFill();
            return;
        }
        // The callback is taken first because SetValueImmedia clears _onTweenDone, so a callback
        // that starts a new tween keeps it.
        Action onDone = _onTweenDone;
        SetValueImmedia(_tweenTo);
        if (onDone != null)
        {
            onDone();
        }
    }

    private void UpdateFill()
    {
        if (fillImage != null)
        {
            // A maximum of zero or less shows an empty bar rather than dividing by zero; 3 of 4
            // fills 0.75.
            fillImage.fillAmount = _maxValue > 0f ? _currValue / _maxValue : 0f;
        }
    }
}
