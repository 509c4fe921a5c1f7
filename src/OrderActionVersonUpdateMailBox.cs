/*
 * Order action that, on a new game version, adds a local mail keyed by the version, records the
 * version as rewarded and opens the letter.
 */
using MTUnity;

public class OrderActionVersonUpdateMailBox : IOrderAction {
    public IOrderActionType CurrOrderActionType() {
        return IOrderActionType.VersionUpdateMail;
    }

    public bool Execute() {
        // A map whose hop environment is not Normal, or a missing MailManager, returns false
        // without unregistering; the action removes itself only after a mail is shown.
        if (Singleton<GameManager>.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal) {
            return false;
        }

        if (MailManager.current == null) {
            return false;
        }

        if (MailManager.current.CheckVersionUpdate()) {
            string mailId = string.Empty + CommonConfig.GameVersion;
            MailManager.current.AddLocalMail(mailId);
            MailManager.current.GameVersion = CommonConfig.GameVersion;
            Singleton<GameManager>.Instance.User.VersionRewardsList.Add(CommonConfig.GameVersion);

            // new MailBox don't contain data when first enter, so pop after AddLocalMail so that we can have mail data
            MailData mailData = MailManager.current.GetMailData(mailId);
            MailManager.current.ShowMailLetterPaper(mailData);

            OrderActionManager.UnRegisterAction(this);
            return true;
        }
        return false;
    }
}
