/*
 * Loads the store products once, on first use of Current, from the "IAPConfig" game data: a JSON
 * list whose rows give each product's id, key and price. RegisterProducts hands each id and price
 * to the purchase manager, and the two lookups search the same list.
 */
using System.Collections.Generic;
using MTUnity.Purchase;
using MTUnity.Utils;

/// <summary>
/// The store products (Data/IAPConfig.json), found by store id or by product key.
/// </summary>
public class IAPConfig
{
    private static IAPConfig _current;

    public static IAPConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new IAPConfig();
            }
            return _current;
        }
    }

    private readonly List<IAPItem> _items = new List<IAPItem>();

    private IAPConfig()
    {
        MTJSONObject json = GameData.Load("IAPConfig");
        // Anything but a JSON list leaves the product list empty, so lookups return null and
        // RegisterProducts does nothing.
        if (json == null || !json.isList)
        {
            return;
        }
        // A row missing a field gets an empty string for it.
        for (int i = 0; i < json.count; i++)
        {
            IAPItem item = new IAPItem();
            item.iapID = json[i].GetString("iapID", string.Empty);
            item.iapKey = json[i].GetString("iapKey", string.Empty);
            item.price = json[i].GetString("price", string.Empty);
            _items.Add(item);
        }
    }

    /// <summary>
    /// Registers the products with the store, which then knows each one's local price.
    /// </summary>
    public void RegisterProducts()
    {
        foreach (IAPItem item in _items)
        {
            MTPurchaseManager.Instance.SetPriceOfItem(item.iapID, item.price);
        }
    }

    public IAPItem GetIAPItemByID(string iapID)
    {
        // Searches in file order, so with duplicate ids the first row wins; an unknown id gives
        // null.
        foreach (IAPItem item in _items)
        {
            if (item.iapID == iapID)
            {
                return item;
            }
        }
        return null;
    }

    public IAPItem GetIAPItemByKey(string iapKey)
    {
        foreach (IAPItem item in _items)
        {
            if (item.iapKey == iapKey)
            {
                return item;
            }
        }
        return null;
    }
}
