using System;
using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// Reads award lists from the data tables. A row is { "type": SysteItemType name, "subType": ...,
/// "num": n }; subType is a StartPropType, PropsType or AutoStartPropType name for those types, a
/// skin name for Skin, and an int otherwise.
/// </summary>
public static class AwardConfigUtil
{
    /// <summary>
    /// A new list of new items on every call, so callers may change or clear it.
    /// </summary>
    public static List<SystemAwardItem> ParseAwards(MTJSONObject rows)
    {
        List<SystemAwardItem> awards = new List<SystemAwardItem>();
        if (rows == null || !rows.isList)
        {
            return awards;
        }
        for (int i = 0; i < rows.count; i++)
        {
            MTJSONObject row = rows[i];
            SysteItemType type = (SysteItemType)Enum.Parse(typeof(SysteItemType), row.GetString("type", string.Empty));
            awards.Add(new SystemAwardItem(type, ParseSubType(type, row), row.GetInt("num", 0)));
        }
        return awards;
    }

    private static object ParseSubType(SysteItemType type, MTJSONObject row)
    {
        string subType = row.GetString("subType", "0");
        switch (type)
        {
            case SysteItemType.StartProp:
                return Enum.Parse(typeof(StartPropType), subType);
            case SysteItemType.Prop:
                return Enum.Parse(typeof(PropsType), subType);
            case SysteItemType.AutoStartProp:
                return Enum.Parse(typeof(AutoStartPropType), subType);
            case SysteItemType.Skin:
                return subType;
            default:
                return row.GetInt("subType", 0);
        }
    }
}
