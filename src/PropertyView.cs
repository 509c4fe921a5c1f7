using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common part of the top bar counters: the delay infos that hold back values already given to
/// the user. onDelayInfoChanged is raised when an info is added, removed or runs out; the counter
/// then redraws.
/// </summary>
public abstract class PropertyView<T> : MonoBehaviour
{
    private readonly List<PropertyViewDelayInfo<T>> _delayInfo = new List<PropertyViewDelayInfo<T>>();

    public event Action onDelayInfoChanged;

    protected List<PropertyViewDelayInfo<T>> DelayInfo
    {
        get { return _delayInfo; }
    }

    public bool HasDelayInfo
    {
        get { return _delayInfo.Count > 0; }
    }

    /// <summary>
    /// Holds value back from the counter for delay seconds. updateView redraws the counter at
    /// once.
    /// </summary>
    public PropertyViewDelayInfo<T> AddDelayInfo(float delay, T value, bool updateView = false)
    {
        PropertyViewDelayInfo<T> info = new PropertyViewDelayInfo<T>(delay, value);
        _delayInfo.Add(info);
        DelayInfoChanged();
        if (updateView)
        {
            UpdateView();
        }
        return info;
    }

    /// <summary>
    /// Lets the held value show now. Null or unknown infos are ignored.
    /// </summary>
    public void RemoveDelayInfo(PropertyViewDelayInfo<T> info)
    {
        if (info != null && _delayInfo.Remove(info))
        {
            DelayInfoChanged();
            UpdateView();
        }
    }

    protected void ClearDelayInfo()
    {
        if (_delayInfo.Count > 0)
        {
            _delayInfo.Clear();
            DelayInfoChanged();
        }
        UpdateView();
    }

    public virtual void UpdateView()
    {
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void Update()
    {
        if (_delayInfo.RemoveAll(info => info.Check()) > 0)
        {
            DelayInfoChanged();
            UpdateView();
        }
    }

    private void DelayInfoChanged()
    {
        Action handler = onDelayInfoChanged;
        if (handler != null)
        {
            handler();
        }
    }
}
