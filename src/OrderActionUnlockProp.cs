/*
 * Order action that, after a passed level, shows a claim box for a prop that the user's new max
 * level has just unlocked.
 */
using MTUnity;

public class OrderActionUnlockProp : IOrderAction
{
    public OrderActionUnlockProp()
    {

    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UnlockProp;
    }

    public bool Execute()
    {
        // While on the map with the hop environment not Normal it returns false and stays
        // registered; past this check it removes itself before any other test, so it is
        // unregistered whether or not a box appears.
        if (Singleton<GameManager>.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }
        OrderActionManager.UnRegisterAction(this);

        if (Singleton<GameManager>.Instance.LastSceneType == SceneType.LevelScene && Singleton<GameManager>.Instance.User.LevelStatus.IsLastPass)
        {
            // Start props 1–3 are checked before props 1–4; the first newly unlocked one gets its
            // initial count in a claim box with category 1 or 2, and only one box is shown per
            // run.
            for (int i = 1; i < 4; i++)
            {
                StartPropType curPropType = (StartPropType)i;
                if (FirstUnlock(curPropType))
                {
                    int curPropNum = PropConfig.Current.GetPropInitNum(curPropType);
                    PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(i, 1, curPropNum), PopupPanelWayType.Normal);
                    return true;
                }
            }

            for (int i = 1; i < 5; i++)
            {
                PropsType curPropType = (PropsType)i;
                if (FirstUnlock(curPropType))
                {
                    int curPropNum = PropConfig.Current.GetPropInitNum(curPropType);
                    PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(i, 2, curPropNum), PopupPanelWayType.Normal);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the prop is unlocked at CurrMaxLevel but not at CurrMaxLevel - 1, that is,
    /// that very level unlocked it.
    /// </summary>
    private bool FirstUnlock(object propType)
    {
        bool canUnlock = PropConfig.Current.IsPropUnlock(propType, Singleton<GameManager>.Instance.User.CurrMaxLevel);
        canUnlock &= !PropConfig.Current.IsPropUnlock(propType, Singleton<GameManager>.Instance.User.CurrMaxLevel - 1);
        return canUnlock;
    }
}
