using System.Collections;
using System.Collections.Generic;
using GameServer;
using MTUnity;
using MTUnity.Utils;
using UnityEngine;

/// <summary>
/// Sends the game's requests to the game server and routes its replies. The server here is the
/// in-process GameServerStandIn: each request's message is answered at once, and the reply is
/// handled on the next frame, as a network reply would arrive later. A reply whose "ret" is not 0
/// is a failed request: it is logged and, except for a visit, nothing else happens.
/// </summary>
public class GameServerHelper : Singleton<GameServerHelper>
{
    /// <summary>
    /// Fired with the visited user's JSON (holding "vid" for a server user; empty when the server
    /// has none), or with null when the visit request failed.
    /// </summary>
    public const string VisitFinishedEvent = "GameServerHelper.VisitFinishedEvent";

    /// <summary>
    /// Asks which activities are running now; the client sends the ids it already holds.
    /// </summary>
    public void GetVaildActivityIDs(MTJSONObject clientActivityIDs)
    {
        MTJSONObject message = MTJSONObject.CreateDict();
        message.Add("activityIDs", clientActivityIDs ?? MTJSONObject.CreateList());
        Send(GameServerRequestCmd.GetActivityIDs, message, OnVaildActivityIDs);
    }

    private void OnVaildActivityIDs(int ret, GameServerRequestItem item, MTJSONObject res)
    {
        if (ret != 0)
        {
            return;
        }
        ActivityManager.Instance.OnResponseActivityList(GetList(res, "activities"));
    }

    /// <summary>
    /// Asks for the configs of the given activity ids.
    /// </summary>
    public void GetActivityInfo(MTJSONObject activityIDs)
    {
        MTJSONObject message = MTJSONObject.CreateDict();
        message.Add("activityIDs", activityIDs ?? MTJSONObject.CreateList());
        Send(GameServerRequestCmd.GetActivityInfo, message, OnActivityInfo);
    }

    /// <summary>
    /// The configs join the stored ones (one per activityID), then the activities are built from
    /// them at the server's time.
    /// </summary>
    private void OnActivityInfo(int ret, GameServerRequestItem item, MTJSONObject res)
    {
        if (ret != 0)
        {
            return;
        }
        List<MTJSONObject> activities = GetList(res, "activities");
        ActivityConfigDataModel configs = ActivityManager.Instance.GetActivityConfigDataModel();
        if (configs.Data == null || !configs.Data.isList)
        {
            configs.Data = MTJSONObject.CreateList();
        }
        foreach (MTJSONObject activity in activities)
        {
            int activityID = activity.GetInt("activityID", 0);
            configs.Data.list.RemoveAll(stored => stored.GetInt("activityID", 0) == activityID);
            configs.Data.Add(activity);
        }
        ActivityManager.Instance.UpdateActivitiesInfo(activities, res.GetLong("serverTime", 0));
    }

    /// <summary>
    /// Asks for the balloon event's robot players (names, head icons and scores).
    /// </summary>
    public void GetEventCRobotsInfo(int robotId)
    {
        MTJSONObject message = MTJSONObject.CreateDict();
        message.Add("robotId", robotId);
        Send(GameServerRequestCmd.GetEventCRobotsInfo, message, OnEventCRobotsInfo);
    }

    private void OnEventCRobotsInfo(int ret, GameServerRequestItem item, MTJSONObject res)
    {
        if (ret != 0)
        {
            return;
        }
        BalloonActivityController controller = ActivityManager.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A);
        if (controller != null)
        {
            controller.OnGetEventCRobotsInfoResult(GetList(res, "robots"));
        }
    }

    /// <summary>
    /// Asks for the player's friends; refresh asks the server for a fresh list.
    /// </summary>
    public void GetFriendList(bool refresh)
    {
        MTJSONObject message = MTJSONObject.CreateDict();
        message.Add("refresh", refresh);
        Send(GameServerRequestCmd.GetFriendList, message, OnFriendList);
    }

    private void OnFriendList(int ret, GameServerRequestItem item, MTJSONObject res)
    {
        if (ret != 0)
        {
            return;
        }
        UserModel user = GameManager.Instance.User;
        if (user != null)
        {
            user.UpdateFriendList(GetList(res, "friends"));
        }
    }

    /// <summary>
    /// Asks for the home of the user with that id; an empty id asks for any user.
    /// </summary>
    public void CurrUserVisit(string visitId)
    {
        MTJSONObject message = MTJSONObject.CreateDict();
        message.Add("vid", visitId ?? string.Empty);
        Send(GameServerRequestCmd.Visit, message, OnVisit);
    }

    private void OnVisit(int ret, GameServerRequestItem item, MTJSONObject res)
    {
        if (ret != 0)
        {
            EventManager.ExecuteEvent<MTJSONObject>(VisitFinishedEvent, null);
            return;
        }
        MTJSONObject user = res.Get("user");
        EventManager.ExecuteEvent<MTJSONObject>(VisitFinishedEvent, user != null && user.isDict ? user : MTJSONObject.CreateDict());
    }

    /// <summary>
    /// Asks for the player's own save on the server, as a login does once the user is loaded.
    /// </summary>
    public void GetUserData()
    {
        Send(GameServerRequestCmd.GetUserData, MTJSONObject.CreateDict(), OnUserData);
    }

    /// <summary>
    /// A server save whose level, cash or stars differ from the user's, and that was not offered
    /// before, waits for the sync choose box.
    /// </summary>
    private void OnUserData(int ret, GameServerRequestItem item, MTJSONObject res)
    {
        MTJSONObject save = ret == 0 ? res.Get("save") : null;
        if (save == null || !save.isDict)
        {
            return;
        }
        UserModel.UpdateJson(save, UserDataDeserializeType.ServerOverride);
        int level = save.Get("levelStatus").GetInt("level");
        int cash = save.GetInt("cash");
        int star = save.Get("starInfo").GetInt("base");
        UserModel user = GameManager.Instance.User;
        if ((level != user.CurrMaxLevel + 1 || cash != user.Cash || star != user.StarInfo.Star) && UserSyncChooseBox.CheckCanSync(level, cash, star))
        {
            UserSyncChooseBox.UpdateCacheServerJS(save);
        }
    }

    private void Send(GameServerRequestCmd cmd, MTJSONObject message, GameServerRequestItem.ItemRequestResult callBack)
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(cmd, message.ToString()));
        item.callBack = callBack;
        string reply = GameServerStandIn.Handle(item.GetMessage());
        StartCoroutine(Deliver(item, reply));
    }

    private IEnumerator Deliver(GameServerRequestItem item, string reply)
    {
        yield return null;
        MTJSONObject res = MTJSON.Deserialize(reply, true);
        int ret = res == null || !res.isDict ? -1 : res.GetInt("ret", -1);
        if (ret != 0)
        {
            Debug.LogWarning("GameServerHelper: " + item.baseItem.cmd + " failed: " + reply);
        }
        item.callBack(ret, item, res);
    }

    private static List<MTJSONObject> GetList(MTJSONObject res, string key)
    {
        MTJSONObject list = res.Get(key);
        if (list == null || !list.isList)
        {
            return new List<MTJSONObject>();
        }
        return list.list;
    }
}
