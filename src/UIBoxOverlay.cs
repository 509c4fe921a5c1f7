using System.Collections.Generic;
using MTUnity;

/// <summary>
/// The shade behind open popup panels. Every shown panel adds its box with its overlay info until
/// its hide is done; the shade takes the info of the top box. UIBoxOverlayInfoChangedEvent is
/// raised whenever the boxes or the top info change.
/// </summary>
public class UIBoxOverlay
{
    public const string UIBoxOverlayInfoChangedEvent = "UIBoxOverlay.UIBoxOverlayInfoChangedEvent";

    private class Box
    {
        public PopupPanel panel;
        public UIBoxOverlayInfo info;
    }

    private static readonly List<Box> _boxes = new List<Box>();

    /// <summary>
    /// Opacity of the shade now drawn: the top box's alphaValue, 0 with no box.
    /// </summary>
    public static float CurrentAlpha { get; private set; }

    public static bool HasBox()
    {
        Prune();
        return _boxes.Count > 0;
    }

    public static void AddBox(PopupPanel panel, UIBoxOverlayInfo info)
    {
        Prune();
        _boxes.RemoveAll(b => ReferenceEquals(b.panel, panel));
        Box box = new Box();
        box.panel = panel;
        box.info = info;
        _boxes.Add(box);
        StaticUpdateView();
    }

    public static void RemoveBox(PopupPanel panel)
    {
        if (_boxes.RemoveAll(b => ReferenceEquals(b.panel, panel)) > 0)
        {
            StaticUpdateView();
        }
    }

    /// <summary>
    /// Redraws the shade from the top box's info and tells the listeners.
    /// </summary>
    public static void StaticUpdateView()
    {
        Prune();
        CurrentAlpha = _boxes.Count > 0 && _boxes[_boxes.Count - 1].info != null ? _boxes[_boxes.Count - 1].info.alphaValue : 0f;
        EventManager.ExecuteEvent(UIBoxOverlayInfoChangedEvent);
    }

    private static void Prune()
    {
        // A panel destroyed with its holder no longer holds a box.
        _boxes.RemoveAll(b => b.panel == null);
    }
}
