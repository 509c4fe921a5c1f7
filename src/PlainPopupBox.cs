using UnityEngine;

/// <summary>
/// Stand-in panel for a box of the larger game whose own panel this part does not hold (alert,
/// confirm, shop, start box, ...). It is named after the box and holds the box's info; its
/// buttons close it, running a ConfirmBoxInfo's callbacks when it holds one.
/// </summary>
public class PlainPopupBox : PopupPanel
{
    public object info
    {
        get { return _popupPanelAnimInfo != null ? _popupPanelAnimInfo.data : null; }
    }

    public void OnOK()
    {
        ConfirmBoxInfo confirm = info as ConfirmBoxInfo;
        Hide();
        if (confirm != null && confirm.onEnsure != null)
        {
            confirm.onEnsure();
        }
    }

    public void OnCancel()
    {
        ConfirmBoxInfo confirm = info as ConfirmBoxInfo;
        Hide();
        if (confirm != null && confirm.onCancel != null)
        {
            confirm.onCancel();
        }
    }

    public void OnClose()
    {
        ConfirmBoxInfo confirm = info as ConfirmBoxInfo;
        Hide();
        if (confirm != null && confirm.onClose != null)
        {
            confirm.onClose();
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ConfirmBoxInfo confirm = info as ConfirmBoxInfo;
        Hide();
        if (confirm != null && confirm.escapeEvent != null)
        {
            confirm.escapeEvent();
        }
        return true;
    }
}
