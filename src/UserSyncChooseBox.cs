/*
 * Resolves a conflict between server and local progress in a popup. Server JSON is cached
 * statically by UpdateCacheServerJS and consumed once by CanShowUserSyncChooseBox, which opens the
 * box with a callback. The box shows level, gold and stars from both sides. OnServer or OnLocal
 * records the choice and opens a confirm box, and that box calls back into ConfirmChoose.
 * ConfirmChoose applies the server data when it was chosen, persists the last compared values to
 * PlayerPrefs and invokes the callback. CheckCanSync compares incoming server values with the last
 * seen ones so that unchanged data is not offered again.
 */
using UnityEngine;
using UnityEngine.UI;
using MTUnity.Actions;
using MTUnity.Utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Spine.Unity;
using Spine;

public class UserSyncChooseBoxData
{
    public MTJSONObject serverJS;
    public System.Action<bool> action;

    public void TiggerAction(bool chooseServer)
    {
        if (action != null)
        {
            action(chooseServer);
        }
    }
}

public class UserSyncChooseBox : PopupPanel
{
    /// <summary>
    /// Set by UpdateCacheServerJS and cleared when the box is opened or by ResetData.
    /// </summary>
    static MTJSONObject _cacheServerJS = null;

    public Text serverLevelNum;
    public Text serverGoldNum;
    public Text serverStarNum;

    public Text localLevelNum;
    public Text localGoldNum;
    public Text localStarNum;

    UserSyncChooseBoxData _data;
    string _trackLocalData;
    string _trackServerData;

    /// <summary>
    /// In-memory copies of the last compared server values; -1 means not yet loaded. They reach
    /// PlayerPrefs only in ConfirmChoose.
    /// </summary>
    static int _serverLevel = -1;
    static int _serverGold = -1;
    static int _serverStar = -1;

    bool _chooseServer;

    static int ServerLevel
    {
        get { return PlayerPrefs.GetInt("UserSyncChooseBox_ServerLevel", -1); }
        set { PlayerPrefs.SetInt("UserSyncChooseBox_ServerLevel", value); }
    }
    static int ServerGold
    {
        get { return  PlayerPrefs.GetInt("UserSyncChooseBox_ServerGold", -1); }
        set { PlayerPrefs.SetInt("UserSyncChooseBox_ServerGold", value); }
    }
    static int ServerStar
    {
        get { return PlayerPrefs.GetInt("UserSyncChooseBox_ServerStar", -1); }
        set { PlayerPrefs.SetInt("UserSyncChooseBox_ServerStar", value); }
    }

    public static void ResetData()
    {
        _cacheServerJS = null;
        ServerLevel = -1;
        ServerGold = -1;
        ServerStar = -1;

        _serverLevel = -1;
        _serverGold = -1;
        _serverStar = -1;
    }

    /// <summary>
    /// Loads the persisted values once any in-memory value is -1, then returns false if all three
    /// match. Otherwise it stores the new values and returns true. For example, with stored
    /// (5,100,20), the input (5,100,20) returns false and (6,100,20) returns true. Either outcome
    /// after a true return updates memory only.
    /// </summary>
    public static bool CheckCanSync(int newLevel, int newGold, int newStar)
    {
        if (_serverLevel == -1 || _serverGold == -1 || _serverStar == -1)
        {
            _serverLevel = ServerLevel;
            _serverGold = ServerGold;
            _serverStar = ServerStar;
        }
        if (newLevel == _serverLevel && newGold == _serverGold && newStar == _serverStar)
        {
            return false;
        }
        _serverLevel = newLevel;
        _serverGold = newGold;
        _serverStar = newStar;
        return true;
    }

    public static void UpdateCacheServerJS(MTJSONObject js)
    {
        _cacheServerJS = js;
    }

    /// <summary>
    /// Opens the box at most once per cached JSON, because the cache is cleared after showing.
    /// Returns false when nothing is cached.
    /// </summary>
    public static bool CanShowUserSyncChooseBox(System.Action<bool> action)
    {
        if (_cacheServerJS != null)
        {
            UserSyncChooseBoxData data = new UserSyncChooseBoxData();
            data.action = action;
            data.serverJS = _cacheServerJS;
            PopupPanelManager.Current.ShowUserSyncChooseBox(data);
            _cacheServerJS = null;
            return true;
        }
        return false;
    }

    public string SyncConfirmLevel()
    {
        if (_chooseServer)
        {
            return serverLevelNum.text;
        }
        return localLevelNum.text;
    }

    protected override void OnShowEffectStart()
    {
        // The server JSON is passed to UserModel.UpdateJson in ServerOverride mode before the
        // server numbers are read for display.
        _data = _popupPanelAnimInfo.data as UserSyncChooseBoxData;
        UserModel.UpdateJson(_data.serverJS, UserDataDeserializeType.ServerOverride);

        serverLevelNum.text = _data.serverJS.Get("levelStatus").GetInt("level").ToString();

        serverGoldNum.text = _data.serverJS.GetInt("cash").ToString();
        serverStarNum.text = _data.serverJS.Get("starInfo").GetInt("base").ToString();
        

        // Local level is shown as CurrMaxLevel + 1, while the server level comes straight from
        // levelStatus.level.
        localLevelNum.text = (GameManager.Instance.User.CurrMaxLevel + 1).ToString();
        localGoldNum.text = GameManager.Instance.User.Cash.ToString();
        localStarNum.text = GameManager.Instance.User.StarInfo.Star.ToString();

        // Tracking strings join level, gold and star with dots, for example "12.500.30".
        _trackServerData = serverLevelNum.text + "." + serverGoldNum.text + "." + serverStarNum.text;
        _trackLocalData = localLevelNum.text + "." + localGoldNum.text + "." + localStarNum.text;
        base.OnShowEffectStart();
    }

    public override bool CanEscape()
    {
        return true;
    }

    public void ConfirmChoose()
    {
        // Saves the values last accepted by CheckCanSync, so later CheckCanSync calls compare
        // against them whichever side was chosen.
        ServerLevel = _serverLevel;
        ServerGold = _serverGold;
        ServerStar = _serverStar;
        Tracker.Instance.TrackSyncChoose(_chooseServer, _trackLocalData, _trackServerData);
        if (_chooseServer)
        {
            // Only the server choice overwrites the user data; choosing local leaves it unchanged
            // and only fires the callback.
            GameManager.Instance.User.DeserializeFromJson(_data.serverJS, UserDataDeserializeType.ServerOverride);
            GameManager.Instance.OnUserDataUpdated();
        }
        _data.TiggerAction(_chooseServer);
        PopupPanelManager.Current.HideUserSyncChooseBox(this);
    }

    /// <summary>
    /// Records the choice first, because the confirm box reads it through SyncConfirmLevel.
    /// </summary>
    public void OnServer()
    {
        _chooseServer = true;
        PopupPanelManager.Current.ShowUserSyncConfirmBox(this);
    }

    public void OnLocal()
    {
        _chooseServer = false;
        PopupPanelManager.Current.ShowUserSyncConfirmBox(this);
    }
}
