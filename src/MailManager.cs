/*
 * Holds the mail list in memory and mirrors its local mails into PlayerPrefs as a JSON list of id,
 * receive time and read flag, reloaded when the manager wakes. A local mail is added once per id
 * and stamped with the current UTC time, and showing a mail marks it read and saves. GameVersion,
 * also kept in PlayerPrefs, is compared with CommonConfig.GameVersion to tell whether a version
 * update mail is due.
 */
using System.Collections.Generic;
using MTUnity.Utils;
using UnityEngine;

/// <summary>
/// Keeps the mail box's mails. Local mails and the last rewarded game version are kept in
/// PlayerPrefs. There is no mail server here, so the mail list holds only local mails.
/// </summary>
public class MailManager : MonoBehaviour
{
    private const string LOCAL_MAILS_KEY = "MailManager.LocalMails";
    private const string GAME_VERSION_KEY = "MailManager.GameVersion";

    private static MailManager _current;
    public static MailManager current
    {
        get
        {
            if (_current == null)
            {
                // AddComponent runs Awake straight away, which sets _current, so the getter
                // returns the new manager; the object then survives scene loads.
                new GameObject("MailManager").AddComponent<MailManager>();
            }
            return _current;
        }
    }

    private readonly List<MailData> _mails = new List<MailData>();
    private string _activeItemId = string.Empty;

    /// <summary>
    /// The game version whose update mail was last given. A first start counts as up to date.
    /// </summary>
    public int GameVersion
    {
        get { return PlayerPrefs.GetInt(GAME_VERSION_KEY, 0); }
        set
        {
            PlayerPrefs.SetInt(GAME_VERSION_KEY, value);
            PlayerPrefs.Save();
        }
    }

    public string ActiveItemId
    {
        get { return _activeItemId; }
    }

    private void Awake()
    {
        _current = this;
        DontDestroyOnLoad(gameObject);
        // On the first start the stored version is set to the current one, so CheckVersionUpdate
        // stays false until CommonConfig.GameVersion grows.
        if (!PlayerPrefs.HasKey(GAME_VERSION_KEY))
        {
            GameVersion = CommonConfig.GameVersion;
        }
        LoadLocalMails();
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void AddLocalMail(string id)
    {
        // Ids are unique: adding a mail whose id is already in the list does nothing and writes
        // nothing.
        if (GetMailData(id) != null)
        {
            return;
        }
        _mails.Add(new MailData(id, true, TimeUtil.GetUTCTimestamp()));
        SaveLocalMails();
        Debug.Log("MailManager: local mail " + id);
    }

    public MailData GetMailData(string id)
    {
        for (int i = 0; i < _mails.Count; i++)
        {
            if (_mails[i].id == id)
            {
                return _mails[i];
            }
        }
        return null;
    }

    public bool CheckVersionUpdate()
    {
        // With a stored version of 3 and CommonConfig.GameVersion 4 this gives true; an equal or
        // lower game version gives false.
        return CommonConfig.GameVersion > GameVersion;
    }

    public void ShowMailLetterPaper(MailData mailData)
    {
        if (mailData == null)
        {
            return;
        }
        mailData.isRead = true;
        SaveLocalMails();
        Debug.Log("MailManager: show mail " + mailData.id);
    }

    /// <summary>
    /// No mail server here: the list stays the local mails.
    /// </summary>
    public void RequestMailList(bool isLauncher)
    {
    }

    public void SetActiveItem(string id)
    {
        _activeItemId = id;
    }

    private void LoadLocalMails()
    {
        // All stored mails come back as local, and a missing or unreadable entry leaves the list
        // empty.
        _mails.Clear();
        string text = PlayerPrefs.GetString(LOCAL_MAILS_KEY, string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        MTJSONObject json = MTJSON.Deserialize(text, true);
        if (json == null || !json.isList)
        {
            return;
        }
        for (int i = 0; i < json.count; i++)
        {
            MTJSONObject item = json[i];
            MailData mail = new MailData(item.GetString("id", string.Empty), true, item.GetLong("receiveTime", 0L));
            mail.isRead = item.GetBool("isRead", false);
            _mails.Add(mail);
        }
    }

    private void SaveLocalMails()
    {
        MTJSONObject json = MTJSONObject.CreateList();
        foreach (MailData mail in _mails)
        {
            // Only local mails are written, so any other mail is not kept across starts.
            if (!mail.isLocal)
            {
                continue;
            }
            MTJSONObject item = MTJSONObject.CreateDict();
            item.Add("id", mail.id);
            item.Add("receiveTime", mail.receiveTime);
            item.Add("isRead", mail.isRead);
            json.Add(item);
        }
        // The whole list is rewritten each time and saved at once.
        PlayerPrefs.SetString(LOCAL_MAILS_KEY, json.ToString());
        PlayerPrefs.Save();
    }
}
