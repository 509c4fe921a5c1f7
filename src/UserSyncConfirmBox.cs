/*
 * Asks the player to type a confirmation word before a sync choice is applied. The
 * UserSyncChooseBox passed as show data supplies the level to display and receives ConfirmChoose
 * on OK. OK stays disabled until the upper-cased input equals ConfirmKey.
 */
using UnityEngine;
using UnityEngine.UI;
using MTUnity.Actions;
using MTUnity.Utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Spine.Unity;
using Spine;

public class UserSyncConfirmBox : PopupPanel
{
    public static string ConfirmKey = "OK";

    public Button okButton;
    public Text levelNum;
    public InputField input;

    UserSyncChooseBox _userSyncChooseBox;
    protected override void Awake()
    {

        okButton.interactable = false;
        base.Awake();
    }

    protected override void OnShowEffectStart()
    {
        _userSyncChooseBox = _popupPanelAnimInfo.data as UserSyncChooseBox;
        levelNum.text = _userSyncChooseBox.SyncConfirmLevel();
        base.OnShowEffectStart();
    }

    /// <summary>
    /// Escape cancels only when the panel is not animating, but it always reports the escape as
    /// handled.
    /// </summary>
    public override bool CanEscape()
    {
        if (!IsShowingOrHiding())
        {
            OnCancel();
        }
        return true;
    }

    /// <summary>
    /// Input is forced to upper case, so typing "ok" also enables the button.
    /// </summary>
    public void OnValueChanged(string key)
    {
        input.text = input.text.ToUpper();
        okButton.interactable = input.text == ConfirmKey;
    }

    public void OnOK()
    {
        // Checked again here so that calling OnOK directly does nothing unless the text matches.
        if (input.text != ConfirmKey)
        {
            return;
        }
        _userSyncChooseBox.ConfirmChoose();
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
    }

    public void OnCancel()
    {
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
    }
}
