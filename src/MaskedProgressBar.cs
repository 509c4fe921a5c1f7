using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A counting bar (for example 3 of 5) shown through a mask filled to CurrValue / MaxValue.
/// SetValueTween counts to the value over TweenDuration seconds and then calls its callback; a
/// bar that is not active jumps to the value and calls back at once.
/// </summary>
public class MaskedProgressBar : MonoBehaviour
{
    public const float TweenDuration = 0.5f;

    public Image mask;

    private int _maxValue = 1;
    private int _currValue;
    private float _shownValue;
    private int _tweenFrom;
    private int _tweenTo;
    private float _tweenTime = -1f;
    private Action _onTweenDone;

    public int MaxValue
    {
        get { return _maxValue; }
        set
        {
            _maxValue = value;
            UpdateMask();
        }
    }

    public int CurrValue
    {
        get { return _currValue; }
    }

    public void SetValueImmedia(int value)
    {
        _tweenTime = -1f;
        _onTweenDone = null;
        _currValue = value;
        _shownValue = value;
        UpdateMask();
    }

    public void SetValueTween(int value, Action onDone)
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
        _currValue = value;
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
            _shownValue = Mathf.Lerp(_tweenFrom, _tweenTo, _tweenTime / TweenDuration);
            UpdateMask();
            return;
        }
        Action onDone = _onTweenDone;
        SetValueImmedia(_tweenTo);
        if (onDone != null)
        {
            onDone();
        }
    }

    private void UpdateMask()
    {
        if (mask != null)
        {
            mask.fillAmount = _maxValue > 0 ? _shownValue / _maxValue : 0f;
        }
    }
}
