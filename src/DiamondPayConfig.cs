using System.Collections.Generic;
using MTUnity.Utils;

/// <summary>
/// The pay items (Data/DiamondPayConfig.json): the promotion gifts looked up by product id and the
/// daily sale gifts ordered by grade.
/// </summary>
public class DiamondPayConfig
{
    private static DiamondPayConfig _current;

    public static DiamondPayConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new DiamondPayConfig();
            }
            return _current;
        }
    }

    private readonly Dictionary<string, DiamondPayItem> _items = new Dictionary<string, DiamondPayItem>();
    /// <summary>
    /// Items with a grade of 0 or more, lowest grade first.
    /// </summary>
    private readonly List<DiamondPayItem> _giftItems = new List<DiamondPayItem>();

    private DiamondPayConfig()
    {
        MTJSONObject json = GameData.Load("DiamondPayConfig");
        if (json == null || !json.isList)
        {
            return;
        }
        for (int i = 0; i < json.count; i++)
        {
            DiamondPayItem item = new DiamondPayItem();
            item.DeserializeFromJson(json[i]);
            _items[item.iapId] = item;
            if (item.Grade >= 0)
            {
                _giftItems.Add(item);
            }
        }
        _giftItems.Sort((a, b) => a.Grade.CompareTo(b.Grade));
    }

    public DiamondPayItem GetPayItem(string iapId)
    {
        DiamondPayItem item;
        if (iapId != null && _items.TryGetValue(iapId, out item))
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// The gift of the given grade. Without one, exact gives null; otherwise the nearest grade is
    /// taken, so a grade below the lowest gives the lowest and above the highest gives the highest.
    /// </summary>
    public DiamondPayItem GetPayGiftItemByGrace(int grade, bool exact)
    {
        if (_giftItems.Count == 0)
        {
            return null;
        }
        // The highest grade at or below the asked one; gaps in the grades step down.
        DiamondPayItem nearest = null;
        foreach (DiamondPayItem item in _giftItems)
        {
            if (item.Grade <= grade)
            {
                nearest = item;
            }
        }
        if (exact)
        {
            return (nearest != null && nearest.Grade == grade) ? nearest : null;
        }
        return nearest ?? _giftItems[0];
    }

    /// <summary>
    /// The gift one grade up, staying at the highest grade.
    /// </summary>
    public DiamondPayItem GetPayGiftItemNextGrace(int grade)
    {
        foreach (DiamondPayItem item in _giftItems)
        {
            if (item.Grade > grade)
            {
                return item;
            }
        }
        return _giftItems.Count > 0 ? _giftItems[_giftItems.Count - 1] : null;
    }

    /// <summary>
    /// The gift one grade down. At the lowest grade, exact gives null and otherwise the lowest gift.
    /// </summary>
    public DiamondPayItem GetPayGiftItemPreviousGrace(int grade, bool exact)
    {
        DiamondPayItem previous = null;
        foreach (DiamondPayItem item in _giftItems)
        {
            if (item.Grade < grade)
            {
                previous = item;
            }
        }
        if (previous == null && !exact && _giftItems.Count > 0)
        {
            return _giftItems[0];
        }
        return previous;
    }
}
