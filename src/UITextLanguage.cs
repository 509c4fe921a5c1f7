using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that shows a language entry. The key is langKey, or langKey + "_" + langKeyTail when a
/// tail is set; _arg, when set, fills the entry's {0}. Setting the tail or the argument redraws
/// the text; after setting langKey call Refresh.
/// </summary>
public class UITextLanguage : Text
{
    [SerializeField] private string _langKey = string.Empty;
    private string _langKeyTail = string.Empty;
    private string _argValue = string.Empty;

    public string langKey
    {
        get { return _langKey; }
        set { _langKey = value ?? string.Empty; }
    }

    public string langKeyTail
    {
        get { return _langKeyTail; }
        set
        {
            _langKeyTail = value ?? string.Empty;
            Refresh();
        }
    }

    public string _arg
    {
        get { return _argValue; }
        set
        {
            _argValue = value ?? string.Empty;
            Refresh();
        }
    }

    public void Refresh()
    {
        if (string.IsNullOrEmpty(_langKey))
        {
            return;
        }
        string key = string.IsNullOrEmpty(_langKeyTail) ? _langKey : _langKey + "_" + _langKeyTail;
        if (string.IsNullOrEmpty(_argValue))
        {
            text = LangConfig.Current.GetLangByKey(key);
        }
        else
        {
            text = LangConfig.Current.GetLangByKey(key, _argValue);
        }
    }
}
