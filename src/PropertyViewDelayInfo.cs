using UnityEngine;

/// <summary>
/// A value already given to the user that its top bar counter holds back until the delay has
/// passed (or the info is removed), so a reward can fly to the counter first.
/// </summary>
public class PropertyViewDelayInfo<T>
{
    private readonly float _endTime;

    public T Value { get; private set; }

    public PropertyViewDelayInfo(float delay, T value)
    {
        Value = value;
        // float.MaxValue holds the value until the info is removed.
        _endTime = delay >= float.MaxValue - Time.time ? float.MaxValue : Time.time + delay;
    }

    /// <summary>
    /// True once the delay has passed and the value may show.
    /// </summary>
    public bool Check()
    {
        return _endTime < float.MaxValue && Time.time >= _endTime;
    }
}
