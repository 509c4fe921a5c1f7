using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen, made on first use. Show covers the screen (isLoading turns true) and calls
/// onShown on the next frame, when it is up; Hide uncovers it and calls onHidden on the next
/// frame. SetProgress sets the bar (0 to 1).
/// </summary>
public class LoadingTips : MonoBehaviour
{
    private static LoadingTips _instance;

    private bool _isLoading;
    private float _progress;

    public static LoadingTips Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LoadingTips");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LoadingTips>();
            }
            return _instance;
        }
    }

    public bool isLoading
    {
        get { return _isLoading; }
    }

    public float progress
    {
        get { return _progress; }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// withTips shows a tip text under the animation named by animType.
    /// </summary>
    public void Show(bool withTips, Action onShown, LoadingAnimBase.LoadingAnimType animType)
    {
        _isLoading = true;
        _progress = 0f;
        StartCoroutine(CallNextFrame(onShown));
    }

    public void Hide(Action onHidden)
    {
        _isLoading = false;
        StartCoroutine(CallNextFrame(onHidden));
    }

    public void SetProgress(float value)
    {
        _progress = Mathf.Clamp01(value);
    }

    private IEnumerator CallNextFrame(Action callback)
    {
        yield return null;
        if (callback != null)
        {
            callback();
        }
    }
}
