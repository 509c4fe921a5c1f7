/*
 * Order action that offers the user-data sync choice and, when the user picks server data on the
 * map, reloads the map scene.
 */
using MTUnity;

public class OrderActionUserSyncChoose : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UserData;
    }

    public bool Execute()
    {
        return UserSyncChooseBox.CanShowUserSyncChooseBox(ChooseFinishAction);
    }

    /// <summary>
    /// Choosing local data, being off the map, or being on the BeachParty map leaves the scene as
    /// it is.
    /// </summary>
    public void ChooseFinishAction(bool chooseServer)
    {
        if (chooseServer && Singleton<GameManager>.Instance.isMapScene())
        {
            if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
            {
                return;
            }
            Singleton<GameManager>.Instance.GotoMapScene();
        }
    }
}
