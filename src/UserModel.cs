using System;
using System.Collections.Generic;
using System.Linq;
using MTUnity;
using MTUnity.Utils;
using UnityEngine;

/// <summary>
/// The player's save: cash, level, stars, items, maps, tasks and the data models (IDataModel)
/// that other parts keep in it. CurrUser is true for the player's own model and false for a
/// visited user's. The save's JSON holds the user's own fields and each data model under its
/// main key.
/// </summary>
public class UserModel
{
    public const string ServerOverriderEvent = "UserModel.ServerOverriderEvent";
    public const string USER_MODEL_RESET_EVENT = "UserModel.USER_MODEL_RESET_EVENT";
    // ModelBinder keys under which a change of the values is reported, as the top bar binds them.
    public const string CASH_PROP_KEY = "UserModel.cash";
    public const string STAR_PROP_KEY = "UserModel.star";
    public const string ENERGY_PROP_KEY = "UserModel.energy";
    public const string UNLIMIT_ENERGY_PROP_KEY = "UserModel.unlimitEnergy";

    private readonly List<IDataModel> _dataModels = new List<IDataModel>();

    private int _cash;
    private int _energy;
    // UTC seconds until which energy is unlimited.
    private long _unlimitEnergyEndTime;
    private MapType _currentMap = MapType.House;
    private MapType _lastMap = MapType.House;
    private Dictionary<PropsType, int> _props = new Dictionary<PropsType, int>();
    private Dictionary<StartPropType, int> _startProps = new Dictionary<StartPropType, int>();
    private Dictionary<AutoStartPropType, int> _autoStartProps = new Dictionary<AutoStartPropType, int>();
    private List<string> _skins = new List<string>();
    private Dictionary<string, TaskInfo> _tasks = new Dictionary<string, TaskInfo>();
    private Dictionary<string, FriendModel> _friends = new Dictionary<string, FriendModel>();
    // The paid purchases: store id and UTC seconds of each.
    private List<KeyValuePair<string, long>> _purchaseRecords = new List<KeyValuePair<string, long>>();

    public bool CurrUser { get; private set; }

    public int Cash
    {
        get { return _cash; }
    }

    public int Energy
    {
        get { return _energy; }
    }

    /// <summary>
    /// Seconds of unlimited energy left, 0 when none runs.
    /// </summary>
    public int UnlimitEnergyLeftTime
    {
        get { return (int)Math.Max(0, _unlimitEnergyEndTime - TimeUtil.GetUTCTimestamp(true)); }
    }

    /// <summary>
    /// The coins the user holds; there is no bonus cash on top of them here, so it equals Cash.
    /// </summary>
    public int CashBase
    {
        get { return _cash; }
    }

    /// <summary>
    /// The highest main level passed: one below the level to play next.
    /// </summary>
    public int CurrMaxLevel
    {
        get { return LevelStatus.Level - 1; }
    }

    /// <summary>
    /// Setting a map other than the beach party also makes it LastMap, the map the player goes
    /// back to from the beach party and reopens at launch.
    /// </summary>
    public MapType CurrentMap
    {
        get { return _currentMap; }
        set
        {
            _currentMap = value;
            if (value != MapType.BeachParty)
            {
                _lastMap = value;
            }
        }
    }

    public MapType LastMap
    {
        get { return _lastMap; }
    }

    /// <summary>
    /// UTC seconds of the first start.
    /// </summary>
    public int InstallTime { get; private set; }

    public StarInfo StarInfo { get; private set; }

    /// <summary>
    /// Game versions whose update reward the user has got.
    /// </summary>
    public List<int> VersionRewardsList { get; private set; }

    public int avataId { get; private set; }

    /// <summary>
    /// The next main level to play.
    /// </summary>
    public LevelStatus LevelStatus { get; private set; }

    private UserModel(bool currUser)
    {
        CurrUser = currUser;
        InstallTime = (int)TimeUtil.GetUTCTimestamp(true);
        StarInfo = new StarInfo();
        VersionRewardsList = new List<int>();
        LevelStatus = new LevelStatus(this, 1, LevelGroupType.Main);
        if (currUser)
        {
            EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
        }

        HashSet<Type> types = ReflectionUtils.GetTypesByInterface(typeof(IDataModel));
        foreach (Type type in ReflectionUtils.FilterLeafNodeTypes(types, typeof(IDataModel)))
        {
            AddDataModel((IDataModel)Activator.CreateInstance(type));
        }
    }

    /// <summary>
    /// A new user when json is null, else the user the json holds.
    /// </summary>
    public static UserModel Create(bool currUser, MTJSONObject json, UserDataDeserializeType type)
    {
        UserModel user = new UserModel(currUser);
        if (json != null)
        {
            user.DeserializeFromJson(json, type);
        }
        return user;
    }

    /// <summary>
    /// Brings a save's JSON to the form this model reads, in place: the sections it lacks are
    /// added with a new user's values, so readers of the raw JSON find them.
    /// </summary>
    public static void UpdateJson(MTJSONObject json, UserDataDeserializeType type)
    {
        if (json == null)
        {
            return;
        }
        UserModel fresh = new UserModel(false);
        if (json.Get("cash") == null)
        {
            json.Add("cash", fresh.Cash);
        }
        if (json.Get("levelStatus") == null || !json.Get("levelStatus").isDict)
        {
            json.Add("levelStatus", fresh.LevelStatus.SerializeToJson());
        }
        if (json.Get("starInfo") == null || !json.Get("starInfo").isDict)
        {
            json.Add("starInfo", fresh.StarInfo.SerializeToJson());
        }
    }

    public static string GetSystemId(SysteItemType type, int id)
    {
        return type + "_" + id;
    }

    private void AddDataModel(IDataModel model)
    {
        model.SetUserModel(this);
        model.Reset();
        _dataModels.Add(model);
    }

    /// <summary>
    /// The one instance of T the user holds, made on the first ask when ReflectionUtils does not
    /// list T.
    /// </summary>
    public T GetDataModel<T>() where T : IDataModel, new()
    {
        foreach (IDataModel model in _dataModels)
        {
            if (model is T)
            {
                return (T)model;
            }
        }
        T created = new T();
        AddDataModel(created);
        return created;
    }

    #region Serialize

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject json = SerializeFields();
        foreach (IDataModel model in _dataModels.OrderBy(m => m.GetPriority()))
        {
            MTJSONObject data = model.SerializeToJson(type);
            if (data != null)
            {
                json.Add(model.GetMainKey(), data);
            }
        }
        // The daily coin sale keeps its state among the user's own keys.
        MTJSONObject daily = CurrUser ? PromotionDaily.Instance.SerializeToJson(type) : null;
        if (daily != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> item in daily.dict)
            {
                json.Add(item.Key, item.Value);
            }
        }
        return json;
    }

    /// <summary>
    /// Local data replaces the user; a data model whose key is missing starts afresh. Server data
    /// overrides what it holds and leaves the rest, then ServerOverriderEvent announces the new
    /// archive.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject json, UserDataDeserializeType type)
    {
        if (json == null)
        {
            return;
        }
        DeserializeFields(json);
        foreach (IDataModel model in _dataModels.OrderBy(m => m.GetPriority()))
        {
            MTJSONObject data = json.Get(model.GetMainKey());
            if (data != null)
            {
                model.DeserializeFromJson(data, type);
            }
            else if (type == UserDataDeserializeType.Local)
            {
                model.Reset();
            }
        }
        if (CurrUser)
        {
            PromotionDaily.Instance.DeserializeFromJson(json, type);
        }
        if (type == UserDataDeserializeType.ServerOverride)
        {
            EventManager.ExecuteEvent(ServerOverriderEvent);
        }
    }

    private MTJSONObject SerializeFields()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("cash", _cash);
        json.Add("levelStatus", LevelStatus.SerializeToJson());
        json.Add("starInfo", StarInfo.SerializeToJson());
        json.Add("currentMap", _currentMap.ToString());
        json.Add("lastMap", _lastMap.ToString());
        json.Add("installTime", InstallTime);
        json.Add("avataId", avataId);
        json.Add("energy", _energy);
        json.Add("unlimitEnergyEndTime", _unlimitEnergyEndTime);
        // Lists are saved as comma-joined strings, as activity configs save theirs.
        json.Add("versionRewards", string.Join(",", VersionRewardsList));
        json.Add("skins", string.Join(",", _skins));
        json.Add("props", SerializeCounts(_props));
        json.Add("startProps", SerializeCounts(_startProps));
        json.Add("autoStartProps", SerializeCounts(_autoStartProps));
        MTJSONObject tasks = MTJSONObject.CreateDict();
        foreach (TaskInfo task in _tasks.Values)
        {
            tasks.Add(task.Id, task.Status.ToString());
        }
        json.Add("tasks", tasks);
        MTJSONObject purchases = MTJSONObject.CreateList();
        foreach (KeyValuePair<string, long> record in _purchaseRecords)
        {
            MTJSONObject purchase = MTJSONObject.CreateDict();
            purchase.Add("iapId", record.Key);
            purchase.Add("time", record.Value);
            purchases.Add(purchase);
        }
        json.Add("purchaseRecords", purchases);
        return json;
    }

    /// <summary>
    /// A field the json lacks keeps its value.
    /// </summary>
    private void DeserializeFields(MTJSONObject json)
    {
        _cash = json.GetInt("cash", _cash);
        LevelStatus.DeserializeFromJson(json.Get("levelStatus"));
        StarInfo.DeserializeFromJson(json.Get("starInfo"));
        _currentMap = ParseEnum(json.GetString("currentMap", null), _currentMap);
        _lastMap = ParseEnum(json.GetString("lastMap", null), _lastMap);
        InstallTime = json.GetInt("installTime", InstallTime);
        avataId = json.GetInt("avataId", avataId);
        _energy = json.GetInt("energy", _energy);
        _unlimitEnergyEndTime = json.GetLong("unlimitEnergyEndTime", _unlimitEnergyEndTime);
        string versionRewards = json.GetString("versionRewards", null);
        if (versionRewards != null)
        {
            VersionRewardsList = new List<int>();
            foreach (string version in Split(versionRewards))
            {
                int value;
                if (int.TryParse(version, out value))
                {
                    VersionRewardsList.Add(value);
                }
            }
        }
        string skins = json.GetString("skins", null);
        if (skins != null)
        {
            _skins = Split(skins);
        }
        DeserializeCounts(json.Get("props"), ref _props);
        DeserializeCounts(json.Get("startProps"), ref _startProps);
        DeserializeCounts(json.Get("autoStartProps"), ref _autoStartProps);
        MTJSONObject tasks = json.Get("tasks");
        if (tasks != null && tasks.isDict)
        {
            _tasks = new Dictionary<string, TaskInfo>();
            foreach (string id in tasks.dict.Keys)
            {
                TaskStatus status = ParseEnum(tasks.GetString(id, null), TaskStatus.Unactive);
                _tasks[id] = new TaskInfo(id, status);
            }
        }
        MTJSONObject purchases = json.Get("purchaseRecords");
        if (purchases != null && purchases.isList)
        {
            _purchaseRecords = new List<KeyValuePair<string, long>>();
            for (int i = 0; i < purchases.count; i++)
            {
                _purchaseRecords.Add(new KeyValuePair<string, long>(purchases[i].GetString("iapId", string.Empty), purchases[i].GetLong("time", 0)));
            }
        }
    }

    private static List<string> Split(string text)
    {
        return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    private static MTJSONObject SerializeCounts<TKey>(Dictionary<TKey, int> counts)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        foreach (KeyValuePair<TKey, int> kv in counts)
        {
            json.Add(kv.Key.ToString(), kv.Value);
        }
        return json;
    }

    private static void DeserializeCounts<TKey>(MTJSONObject json, ref Dictionary<TKey, int> counts) where TKey : struct
    {
        if (json == null || !json.isDict)
        {
            return;
        }
        counts = new Dictionary<TKey, int>();
        foreach (string name in json.dict.Keys)
        {
            TKey key;
            if (Enum.TryParse(name, out key))
            {
                counts[key] = json.GetInt(name, 0);
            }
        }
    }

    private static TEnum ParseEnum<TEnum>(string name, TEnum defaultValue) where TEnum : struct
    {
        TEnum value;
        if (name != null && Enum.TryParse(name, out value))
        {
            return value;
        }
        return defaultValue;
    }

    #endregion

    #region Items

    public void AddCash(int num, TrackGotSource source)
    {
        _cash += num;
        ModelBinder.OnPropChanged(CASH_PROP_KEY, _cash);
    }

    /// <summary>
    /// Cash never goes below zero.
    /// </summary>
    public void ReduceCash(int num, UseCashSourceType source, string itemId)
    {
        _cash = Math.Max(0, _cash - num);
        ModelBinder.OnPropChanged(CASH_PROP_KEY, _cash);
    }

    public void AddProp(PropsType type, int num, TrackGotSource source)
    {
        AddCount(_props, type, num);
    }

    public void AddStartProp(StartPropType type, int num, TrackGotSource source)
    {
        AddCount(_startProps, type, num);
    }

    private static void AddCount<TKey>(Dictionary<TKey, int> counts, TKey key, int num)
    {
        int count;
        counts.TryGetValue(key, out count);
        counts[key] = count + num;
    }

    /// <summary>
    /// Gives the award to the user: Diamond is cash, Energy lives, UnlimitEnergy seconds of
    /// unlimited lives from now (or from the end of the running ones), Skin the skin named by the
    /// sub type, and the prop types their counts.
    /// </summary>
    public void GetAward(SystemAwardItem item, TrackGotSource source)
    {
        switch (item.type)
        {
            case SysteItemType.Diamond:
                AddCash(item.num, source);
                break;
            case SysteItemType.StartProp:
                AddStartProp((StartPropType)item.subType, item.num, source);
                break;
            case SysteItemType.Prop:
                AddProp((PropsType)item.subType, item.num, source);
                break;
            case SysteItemType.AutoStartProp:
                AddCount(_autoStartProps, (AutoStartPropType)item.subType, item.num);
                break;
            case SysteItemType.Star:
                StarInfo.Add(item.num);
                ModelBinder.OnPropChanged(STAR_PROP_KEY, StarInfo.Star);
                break;
            case SysteItemType.Energy:
                _energy += item.num;
                ModelBinder.OnPropChanged(ENERGY_PROP_KEY, _energy);
                break;
            case SysteItemType.UnlimitEnergy:
                _unlimitEnergyEndTime = Math.Max(_unlimitEnergyEndTime, TimeUtil.GetUTCTimestamp(true)) + item.num;
                ModelBinder.OnPropChanged(UNLIMIT_ENERGY_PROP_KEY, _unlimitEnergyEndTime);
                break;
            case SysteItemType.Skin:
                string skin = item.subType as string;
                if (!string.IsNullOrEmpty(skin) && !_skins.Contains(skin))
                {
                    _skins.Add(skin);
                }
                break;
            default:
                // Beach party energy is kept by the beach activity's own model.
                Debug.LogWarning("UserModel.GetAward: the user holds no " + item.type);
                break;
        }
    }

    #endregion

    #region Maps, tasks, friends

    /// <summary>
    /// The highest map (beach party aside) whose entrance is open to the user, else House.
    /// </summary>
    public MapType CurrentTopMap()
    {
        MapType[] maps = (MapType[])Enum.GetValues(typeof(MapType));
        for (int i = maps.Length - 1; i >= 0; i--)
        {
            if (maps[i] == MapType.BeachParty)
            {
                continue;
            }
            AreaItem entrance;
            if (AreaConfig.Current.mapEntrance.TryGetValue(maps[i].ToString(), out entrance) && entrance.IsActive(this))
            {
                return maps[i];
            }
        }
        return MapType.House;
    }

    /// <summary>
    /// The user's task of that id; a task the user does not hold is not yet active.
    /// </summary>
    public TaskInfo GetTaskInfo(string id)
    {
        TaskInfo task;
        if (id != null && _tasks.TryGetValue(id, out task))
        {
            return task;
        }
        return new TaskInfo(id, TaskStatus.Unactive);
    }

    /// <summary>
    /// Null when the id is not a friend of the user.
    /// </summary>
    public FriendModel GetFriendModel(string id)
    {
        FriendModel friend;
        if (id != null && _friends.TryGetValue(id, out friend))
        {
            return friend;
        }
        return null;
    }

    /// <summary>
    /// Replaces the friends with the list the game server sent.
    /// </summary>
    public void UpdateFriendList(List<MTJSONObject> friends)
    {
        _friends = new Dictionary<string, FriendModel>();
        if (friends == null)
        {
            return;
        }
        foreach (MTJSONObject json in friends)
        {
            FriendModel friend = new FriendModel(json);
            if (!string.IsNullOrEmpty(friend.Id))
            {
                _friends[friend.Id] = friend;
            }
        }
    }

    /// <summary>
    /// A visit copy of the user's own fields (not its data models), with CurrUser false. The skin
    /// key would dress the home in that skin; homes are blank here, so the copy is unchanged.
    /// </summary>
    public UserModel GenerateVisit(UserModel user, string skinKey)
    {
        UserModel visit = new UserModel(false);
        visit.DeserializeFields(user.SerializeFields());
        return visit;
    }

    /// <summary>
    /// Would show the visited home's skins as new to the player; homes are blank here.
    /// </summary>
    public void UpdateNoticeSkin(UserModel user)
    {
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        if (result.code == PurchaseResult.RESULT_CODE_SUCCESS)
        {
            _purchaseRecords.Add(new KeyValuePair<string, long>(result.iapKey, TimeUtil.GetUTCTimestamp(true)));
        }
    }

    /// <summary>
    /// The store id of the dearest paid purchase made from startTime to endTime, by the price its
    /// IAPConfig row lists; null when there is none.
    /// </summary>
    public string GetExpensivestPurchaseRecord(int startTime, int endTime)
    {
        string expensivest = null;
        decimal highest = -1;
        foreach (KeyValuePair<string, long> record in _purchaseRecords)
        {
            IAPItem item = IAPConfig.Current.GetIAPItemByID(record.Key);
            decimal price;
            decimal.TryParse(item == null ? null : new string(item.price.Where(c => char.IsDigit(c) || c == '.').ToArray()),
                System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out price);
            if (record.Value >= startTime && record.Value <= endTime && price > highest)
            {
                expensivest = record.Key;
                highest = price;
            }
        }
        return expensivest;
    }

    #endregion
}
