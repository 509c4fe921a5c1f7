using System;
using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Start props and in-level props (Data/PropConfig.json): the level each unlocks at, the count
/// given when it unlocks, and the pack sold for coins.
/// </summary>
public class PropConfig
{
    private class Row
    {
        public int unlockLevel;
        public int initNum;
        public PropItem payItem;
    }

    private static PropConfig _current;

    public static PropConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new PropConfig();
            }
            return _current;
        }
    }

    /// <summary>
    /// Keyed by type * 100 + id, type being SysteItemType.StartProp or Prop.
    /// </summary>
    private readonly Dictionary<int, Row> _rows = new Dictionary<int, Row>();

    private PropConfig()
    {
        MTJSONObject json = GameData.Load("PropConfig");
        if (json == null || !json.isList)
        {
            return;
        }
        for (int i = 0; i < json.count; i++)
        {
            MTJSONObject data = json[i];
            SysteItemType type = (SysteItemType)Enum.Parse(typeof(SysteItemType), data.GetString("type", string.Empty));
            int id = type == SysteItemType.StartProp
                ? (int)(StartPropType)Enum.Parse(typeof(StartPropType), data.GetString("id", string.Empty))
                : (int)(PropsType)Enum.Parse(typeof(PropsType), data.GetString("id", string.Empty));

            Row row = new Row();
            row.unlockLevel = data.GetInt("unlockLevel", 0);
            row.initNum = data.GetInt("initNum", 0);
            row.payItem = new PropItem();
            row.payItem.type = (int)type;
            row.payItem.id = id;
            row.payItem.num = data.GetInt("buyNum", 0);
            row.payItem.price = data.GetInt("price", 0);
            _rows[Key((int)type, id)] = row;
        }
    }

    private static int Key(int type, int id)
    {
        return type * 100 + id;
    }

    /// <summary>
    /// propType is a StartPropType or PropsType value; anything else has no row.
    /// </summary>
    private Row GetRow(object propType)
    {
        Row row = null;
        if (propType is StartPropType)
        {
            _rows.TryGetValue(Key((int)SysteItemType.StartProp, (int)(StartPropType)propType), out row);
        }
        else if (propType is PropsType)
        {
            _rows.TryGetValue(Key((int)SysteItemType.Prop, (int)(PropsType)propType), out row);
        }
        return row;
    }

    public int GetPropInitNum(StartPropType type)
    {
        Row row = GetRow(type);
        return row == null ? 0 : row.initNum;
    }

    public int GetPropInitNum(PropsType type)
    {
        Row row = GetRow(type);
        return row == null ? 0 : row.initNum;
    }

    /// <summary>
    /// The pack sold for the prop with this id of this type, or null.
    /// </summary>
    public PropItem GetPropPayItem(int id, int type)
    {
        Row row;
        if (_rows.TryGetValue(Key(type, id), out row))
        {
            return row.payItem;
        }
        return null;
    }

    /// <summary>
    /// True once level reaches the prop's unlock level; a prop without a row never unlocks.
    /// </summary>
    public bool IsPropUnlock(object propType, int level)
    {
        Row row = GetRow(propType);
        return row != null && level >= row.unlockLevel;
    }
}
