/*
 * Event that sets the hop environment's fake skin key from skinKey.
 */
using UnityEngine;

public class ProjectFakeVisitEvent : ProjectBaseEvent {
    public string skinKey;

    public override void Execute()
    {
        HopEnvController.Current.SetFakeSkinKey(skinKey);
    }
}
