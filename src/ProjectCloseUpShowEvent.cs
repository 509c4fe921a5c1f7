/*
 * Event that shows the close-up whose key is stored in id.
 */
using UnityEngine;


public class ProjectCloseUpShowEvent : ProjectBaseEvent {
    public string id;

    public override void Execute()
    {
        Closeup.Current.ShowById(id);
    }
}
