/*
 * Wraps a request command with its JSON payload string and builds the outgoing message by parsing
 * that payload and adding command, UTC timestamp, build version and store fields. The callback
 * delegate takes a return code, the request item and a parsed JSON response.
 */
using MTUnity.Utils;
using System;

#region GameServerRequestBaseItem
[Serializable]
public class GameServerRequestBaseItem
{
    public GameServerRequestCmd cmd;
    public string message;

    public GameServerRequestBaseItem(GameServerRequestCmd cmd_, string message_)
    {
        cmd = cmd_;
        message = message_;
    }
}
#endregion

public class GameServerRequestItem
{
    public delegate void ItemRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res);
    public ItemRequestResult callBack;
    public GameServerRequestBaseItem baseItem;

    public GameServerRequestItem(GameServerRequestBaseItem item)
    {
        baseItem = item;
    }

    public string GetMessage()
    {
        // The stored message must parse as a JSON object, because fields are added to the result.
        MTJSONObject message = MTJSON.Deserialize(baseItem.message, true);
        message.Add("cmd", baseItem.cmd.ToString());
        message.Add("time", TimeUtil.GetUTCTimestamp(true).ToString());
        message.Add("buildVersion", UnityEngine.Application.version);
        message.Add("store", Store());
        return message.ToString();
    }

    public string Store()
    {
        // The store name is fixed and does not depend on the running platform.
        return "GooglePlay";
    }
}
