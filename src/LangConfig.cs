using System.Collections.Generic;
using MTUnity.Utils;
using UnityEngine;

/// <summary>
/// The game's texts by language key, from Data/LangConfig.json ({ "key": "text" }).
/// </summary>
public class LangConfig
{
    private static LangConfig _current;
    public static LangConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new LangConfig();
            }
            return _current;
        }
    }

    private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

    private LangConfig()
    {
        MTJSONObject json = GameData.Load("LangConfig");
        if (json == null || !json.isDict)
        {
            return;
        }
        foreach (string key in json.dict.Keys)
        {
            _texts[key] = json.GetString(key, string.Empty);
        }
    }

    /// <summary>
    /// The key's text, formatted with args when there are any. An unknown key logs a warning and
    /// gives the key itself.
    /// </summary>
    public string GetLangByKey(string key, params object[] args)
    {
        string text;
        if (key == null || !_texts.TryGetValue(key, out text))
        {
            Debug.LogWarning("LangConfig: no text for key " + key);
            return key ?? string.Empty;
        }
        if (args != null && args.Length > 0)
        {
            return string.Format(text, args);
        }
        return text;
    }
}
