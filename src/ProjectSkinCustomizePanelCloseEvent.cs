/*
 * Event that hides the skin customize panel when one is current.
 */
using UnityEngine;

public class ProjectSkinCustomizePanelCloseEvent : ProjectBaseEvent {
    public override void Execute() {
        if (ContentUIBase<SkinCustomizePanel>.Current != null) {
            ContentUIBase<SkinCustomizePanel>.Current.Hide();
        }
    }
}
