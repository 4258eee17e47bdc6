/*
 * Tracks the visual items a player owns, keyed by product ID, along with a running counter per
 * category. Items arrive through AddProduct or LoadFromJSON, and both go through AddVisual.
 * AddVisual bumps the counter for the product's category and stores a fresh VisualItem, replacing
 * any entry that already has the same ID. Queries either scan every owned item (the filters and
 * GetItemCountByCategory) or look one up by ID. GetCount reads the running counter, which counts
 * every add call, including repeated IDs.
 */
using System.Collections.Generic;

public class Inventory
{
    //item currently owned by a player
    private Dictionary<string, VisualItem> _visualItems;
    private Dictionary<string, int> _counters; //gives count by category

    public Inventory()
    {
        _visualItems = new Dictionary<string, VisualItem>();
        _counters = new Dictionary<string, int>();
    }

    public void Clear()
    {
        _visualItems.Clear();
        _counters.Clear();
    }

    //----- ADD ITEMS -------------------

    public VisualItem AddProduct(ShopProductProxy product, int quantity)
    {
        // Always adds at level 0 through AddVisual and returns the new VisualItem.
        return AddVisual(product);
    }

    public List<VisualItem> FilterVisual(string category, string weightCategory)
    {
        List<VisualItem> res = new List<VisualItem>(16);
        foreach (var pair in _visualItems)
        {
            var info = pair.Value;
            // Both the category and the weight class must match exactly. A new list is built on
            // each call and is empty when nothing matches.
            if (info.category == category && info.weight == weightCategory)
            {
                res.Add(info);
            }
        }
        return res;
    }

    public List<VisualItem> Filter(System.Predicate<VisualItem> predicate)
    {
		List<VisualItem> res = new List<VisualItem>(32);
		foreach (var pair in _visualItems)
		{
            // Results follow the dictionary's enumeration order, not the order in which items were
            // added.
            if (predicate(pair.Value))
            {
                res.Add(pair.Value);
            }
		}
		return res;
    }
    
    public static bool IsUpdgradable(VisualItem v)
    {
        return v.canUpgrade;
    }
        
    public bool IsVisualAlreadyPresent(ShopItem item)
    {
        return _visualItems.ContainsKey(item.id);
    }

    public bool IsVisualAlreadyPresent(string itemId)
    {
	    return _visualItems.ContainsKey(itemId);
    }

    public int GetItemCountByCategory(string categoryId)
    {
        int result = 0;

        foreach (VisualItem item in _visualItems.Values)
        {
            if (item.category == categoryId)
            {
                result++;
            }
        }
        return result;
    }

    public int VisualCount
    {
        get { return _visualItems.Count;  }
    }

    public VisualItem GetVisualItem(ShopItem shopItem)
    {
        if (_visualItems.ContainsKey(shopItem.id))
        {
            return _visualItems[shopItem.id];
        }
        return null;
    }
        
    public VisualItem GetVisualItemById(string itemId)
    {
        // The null check is needed because Dictionary.ContainsKey throws ArgumentNullException on
        // a null key.
        if ((itemId != null) && (_visualItems.ContainsKey(itemId)))
        {
            return _visualItems[itemId];
        }
        return null;
    }

    public void LoadFromJSON(object data)
    {
        ShopCatalog shopDB = Singleton<GameDatabase>.Instance.ShopDB;
        Dictionary<string, object> d = data as Dictionary<string, object>;
        if (d != null)
        {
            foreach (KeyValuePair<string, object> pair in d)
            {
                var shopItemId = pair.Key;
                // Each entry maps a product ID to the item's level, and the level is parsed from
                // the stored value.
                var level = BC_Json.utils.ParseInt (pair.Value, 0);
                var item = shopDB.GetProductById(shopItemId);
                // The catalog product is flagged as bought before it is added to the inventory.
                item.Bought = true;
                AddVisual(item, level);
            }
        }
    }

    public int GetCount(string category)
    {
        int count = 0;
        // TryGetValue leaves count at 0 for a category that was never added, so unknown categories
        // give 0.
        _counters.TryGetValue(category, out count);
        return count;
    }
    // ------ PRIVATE METHODS ------------
    VisualItem AddVisual(ShopProductProxy item, int itemLevel = 0)
    {
        // The counter is keyed by the product's Category and is incremented even when the ID is
        // already owned.
        IncCounter(item.Category);
        VisualItem v = new VisualItem(item, itemLevel, true);
        // The indexer overwrites an existing entry, so the same ID is never stored twice.
        _visualItems[item.ID] = v;
        return v;
    }

    void IncCounter(string category)
    {
        int count = 0;
        _counters.TryGetValue(category, out count);
        // The pre-increment stores the new total. For example, a missing category starts at 0 and
        // is stored as 1.
        _counters[category] = ++count;
    }
}
