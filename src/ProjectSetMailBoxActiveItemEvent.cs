/*
 * Event that marks item id as active in the mail manager.
 */
using UnityEngine;



public class ProjectSetMailBoxActiveItemEvent : ProjectBaseEvent {
    public string id;
    public override void Execute() {
        MailManager.current.SetActiveItem(id);
    }
}
