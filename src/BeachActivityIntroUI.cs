/*
 * Popup explaining how to play the beach activity. It sends tracking value "0" when its show
 * effect starts and "1" when it is closed, and escape closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeachActivityIntroUI : PopupPanel
{
    public static BeachActivityIntroUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        Tracker.Instance.TrackBeachPertyHowToPlay("0");
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityIntroUI(this);

        Tracker.Instance.TrackBeachPertyHowToPlay("1");
    }

    public override bool CanEscape()
    {
        // Escape is handled, and returns true, only when the base panel allows it. In that case
        // the panel is closed through the same tracked path as the close button.
        if (!base.CanEscape()) return false;
        ClosePanel();
        return true;
    }
}
