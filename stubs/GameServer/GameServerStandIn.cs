// Stand-in for the game server, answering in process from a JSON data file.
using System.Collections.Generic;
using System.IO;
using MTUnity.Utils;

namespace GameServer
{
    /// <summary>
    /// Answers a request message (the JSON that GameServerRequestItem.GetMessage builds: the
    /// request's own fields plus "cmd" and "time") from the data file that DataFile names. The file
    /// is read on every request, so a test may change it between requests. Replies carry "ret": 0
    /// on success; no data file, an unreadable one, an unknown cmd or an unknown visited user
    /// answer {"ret":-1}.
    ///
    /// Data file:
    /// {
    ///   "activities": [ { "activityID": 101, "type": "DailyEvent_FoodTruck_A", "startAt": secs,
    ///                     "endAt": secs, ...the rest of the activity's config... } ],
    ///   "friends": [ { "id": "...", "types": ["MM"] } ],
    ///   "users": { "&lt;id&gt;": { ...a user save... } },
    ///   "robots": [ { "name": "...", "headIcon": "...", "score": 0 } ],
    ///   "save": { ...the player's own save, as a user save... }
    /// }
    /// Every key is optional; a missing list answers as empty.
    /// </summary>
    public static class GameServerStandIn
    {
        public static string DataFile { get; set; }

        /// <summary>The last request message, for a test to read.</summary>
        public static string LastRequest { get; private set; }

        public static string Handle(string requestJson)
        {
            LastRequest = requestJson;
            MTJSONObject request = MTJSON.Deserialize(requestJson, true);
            MTJSONObject data = LoadData();
            if (request == null || !request.isDict || data == null)
            {
                return Error();
            }
            long time = request.GetLong("time", 0);
            switch (request.GetString("cmd", string.Empty))
            {
                case "GetActivityIDs":
                    return ActivityIDs(data, time);
                case "GetActivityInfo":
                    return ActivityInfo(data, request, time);
                case "GetEventCRobotsInfo":
                    return ListReply("robots", List(data, "robots"));
                case "GetFriendList":
                    return ListReply("friends", List(data, "friends"));
                case "Visit":
                    return Visit(data, request.GetString("vid", string.Empty));
                case "GetUserData":
                    return SaveReply(data.Get("save"));
                default:
                    return Error();
            }
        }

        private static MTJSONObject LoadData()
        {
            if (string.IsNullOrEmpty(DataFile) || !File.Exists(DataFile))
            {
                return null;
            }
            try
            {
                MTJSONObject data = MTJSON.Deserialize(File.ReadAllText(DataFile), true);
                return data != null && data.isDict ? data : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>The activities whose window [startAt, endAt) holds the request time, as id and type.</summary>
        private static string ActivityIDs(MTJSONObject data, long time)
        {
            MTJSONObject activities = MTJSONObject.CreateList();
            foreach (MTJSONObject entry in List(data, "activities"))
            {
                if (entry.GetLong("startAt", 0) <= time && time < entry.GetLong("endAt", 0))
                {
                    MTJSONObject item = MTJSONObject.CreateDict();
                    item.Add("activityID", entry.GetInt("activityID", 0));
                    item.Add("type", entry.GetString("type", string.Empty));
                    activities.Add(item);
                }
            }
            MTJSONObject reply = Success();
            reply.Add("activities", activities);
            reply.Add("serverTime", time);
            return reply.ToString();
        }

        /// <summary>The full entries of the requested activity ids, with the server time.</summary>
        private static string ActivityInfo(MTJSONObject data, MTJSONObject request, long time)
        {
            HashSet<int> ids = new HashSet<int>();
            MTJSONObject requested = request.Get("activityIDs");
            if (requested != null && requested.isList)
            {
                foreach (MTJSONObject id in requested.list)
                {
                    int value;
                    if (int.TryParse(id.ToString().Trim('"'), out value))
                    {
                        ids.Add(value);
                    }
                }
            }
            MTJSONObject activities = MTJSONObject.CreateList();
            foreach (MTJSONObject entry in List(data, "activities"))
            {
                if (ids.Contains(entry.GetInt("activityID", 0)))
                {
                    activities.Add(entry);
                }
            }
            MTJSONObject reply = Success();
            reply.Add("activities", activities);
            reply.Add("serverTime", time);
            return reply.ToString();
        }

        /// <summary>
        /// A named user is answered with its save plus "vid"; an unknown one is an error. An empty
        /// id asks for any user: the first listed one, or none when the file lists no users.
        /// </summary>
        private static string Visit(MTJSONObject data, string vid)
        {
            MTJSONObject users = data.Get("users");
            MTJSONObject user = null;
            if (users != null && users.isDict)
            {
                if (!string.IsNullOrEmpty(vid))
                {
                    user = users.Get(vid);
                }
                else
                {
                    foreach (KeyValuePair<string, MTJSONObject> kv in users.dict)
                    {
                        vid = kv.Key;
                        user = kv.Value;
                        break;
                    }
                }
            }
            MTJSONObject reply = Success();
            if (user == null || !user.isDict)
            {
                if (!string.IsNullOrEmpty(vid))
                {
                    return Error();
                }
                return reply.ToString();
            }
            MTJSONObject copy = MTJSON.Deserialize(user.ToString(), true);
            copy.Add("vid", vid);
            reply.Add("user", copy);
            return reply.ToString();
        }

        /// <summary>The player's save when the file holds one; none is no save.</summary>
        private static string SaveReply(MTJSONObject save)
        {
            MTJSONObject reply = Success();
            if (save != null && save.isDict)
            {
                reply.Add("save", save);
            }
            return reply.ToString();
        }

        private static string ListReply(string key, List<MTJSONObject> items)
        {
            MTJSONObject list = MTJSONObject.CreateList();
            foreach (MTJSONObject item in items)
            {
                list.Add(item);
            }
            MTJSONObject reply = Success();
            reply.Add(key, list);
            return reply.ToString();
        }

        private static List<MTJSONObject> List(MTJSONObject data, string key)
        {
            MTJSONObject value = data.Get(key);
            if (value == null || !value.isList)
            {
                return new List<MTJSONObject>();
            }
            return value.list;
        }

        private static MTJSONObject Success()
        {
            MTJSONObject reply = MTJSONObject.CreateDict();
            reply.Add("ret", 0);
            return reply;
        }

        private static string Error()
        {
            MTJSONObject reply = MTJSONObject.CreateDict();
            reply.Add("ret", -1);
            return reply.ToString();
        }
    }
}
