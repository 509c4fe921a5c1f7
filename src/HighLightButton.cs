using UnityEngine.UI;

/// <summary>
/// A button that highlights its target when pressed. The target is the button's image, or the
/// Spine animation of its content once that is built (InitTargetSpine).
/// </summary>
public class HighLightButton : Button
{
    private bool _targetIsSpine;

    /// <summary>
    /// Highlights the button's image (after a new image icon is put under it).
    /// </summary>
    public void InitTargetImage()
    {
        _targetIsSpine = false;
    }

    /// <summary>
    /// Highlights the Spine animation of the button's content.
    /// </summary>
    public void InitTargetSpine()
    {
        _targetIsSpine = true;
    }
}
