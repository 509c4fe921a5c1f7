using System;

/// <summary>
/// How a curve template moves its target: by (distanceX, distanceY) over duration seconds after
/// delay seconds, once or over and over (loop).
/// </summary>
[Serializable]
public class CurveTemplateInfo
{
    public float delay;
    public float duration = 0.5f;
    public float distanceX;
    public float distanceY;
    public bool loop;
}
