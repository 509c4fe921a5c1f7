/*
 * Event that shows the scene's HopUIMailBoxEntry, or hides it as a game event when show is false;
 * with no entry it does nothing.
 */
using UnityEngine;

public class ProjectHopUIMailBoxEntryAnimEvent : ProjectBaseEvent {
    public bool show;

    public override void Execute() {
        var mbe = Object.FindObjectOfType<HopUIMailBoxEntry>();
        if (mbe != null) {
            if (show) {
                mbe.Show();
            } else{
                mbe.Hide(isGameEvent:true);
            }
           
        }
    }
}
