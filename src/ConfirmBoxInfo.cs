using System;
using UnityEngine;

/// <summary>
/// What a confirm box shows and what its buttons do: onEnsure for OK, onCancel for cancel,
/// onClose for the close button and escapeEvent for the back key.
/// </summary>
public class ConfirmBoxInfo
{
    public string content = string.Empty;
    public Sprite icon;
    public int num;
    public Action onEnsure;
    public Action onCancel;
    public Action onClose;
    public Action escapeEvent;
}
