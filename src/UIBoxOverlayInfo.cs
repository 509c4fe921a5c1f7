using System;

/// <summary>
/// A panel's settings for the shade drawn behind it: alphaValue is the shade's opacity (0 shows no
/// shade).
/// </summary>
[Serializable]
public class UIBoxOverlayInfo
{
    public float alphaValue = 0.7f;
}
