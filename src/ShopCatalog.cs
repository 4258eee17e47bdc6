/*
 * Holds the shop catalog. Categories and products are loaded from CSV text, then RefreshMapping
 * builds lookup tables by product ID and by weight class, and server replies update stock levels.
 * The import methods must run before RefreshMapping; until it runs, lookups by ID, weight class or
 * default visual find nothing. Each weight class gets a nested ProductsList that groups its
 * products by category, collects sorted consumables and holds the default visuals. Product IDs
 * carry a weight-class prefix added in ShopItem.FromCSV, which is why lookups here join weight +
 * "_" + base ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class ShopCatalog
{
    private List<ShopProductProxy> _products;
    private List<Category> _categories;
    /// <summary>
    /// Maps a weight class to its ProductsList, which maps category to products.
    /// </summary>
    private Dictionary<string, ProductsList> _productMap; //a map of maps
    private Dictionary<string, ShopProductProxy> _productById;
    /// <summary>
    /// Filled during ImportProducts, so it does not depend on RefreshMapping.
    /// </summary>
    private List<ShopItem> _forOffers;

    public ShopCatalog()
    {
        _products = new List< ShopProductProxy>();
        _categories = new List<Category>();
        _productMap = new Dictionary<string, ProductsList>();
        _productById = new Dictionary<string, ShopProductProxy>();
        _forOffers = new List<ShopItem>(32);
    }

    public List<Category> Categories
    {
        get { return this._categories; }
    }

    public Category GetCategoryById(string category)
    {
        // List.Find returns the first category with a matching id, or null.
        return _categories.Find(obj => obj.id == category);
    }

    public VisualItem GetDefaultItem(string weight, ShopItemClass itemClass)
    {
        if (_productMap.ContainsKey(weight))
        {
            return _productMap[weight].GetDefaultVisuals(itemClass);
        }
        return null;
    }

    public string GetDefaultItemId(string weight, ShopItemClass itemClass)
    {
        if (_productMap.ContainsKey(weight))
        {
            // Returns null if the default for that class was not found, since GetDefaultVisuals
            // can return null or an item with no shop item.
            VisualItem visual = _productMap[weight].GetDefaultVisuals(itemClass);
            // Covers both a class with no default (for example tattoos, whose default is null) and
            // a default built around a missing product.
            if (visual == null || visual.item == null)
            {
                return null;
            }
            return visual.item.id;
        }
        return null;
    }

    public List<Category> FilterCategories(string categoryType)
    {
        // Keeps only categories whose type equals categoryType exactly.
        return ListUtils.FindAll<Category>(Categories, category => category.type == categoryType);
    }

    public Category DefaultCategory
    {
        // Needs at least one imported category; on an empty list the List indexer throws
        // ArgumentOutOfRangeException.
        get { return Categories[0];  }
    }
    
    public List<ShopItem> GetCollectables(string weight)
    {
        if (_productMap.ContainsKey(weight))
        {
            // Returns the ProductsList's own list, sorted by SortCollectables during
            // RefreshMapping; an unknown weight class gives null.
            return _productMap[weight].GetCollectables();
        }
        return null;
    }
    
    //-------- LOOKUP/FILTER ------------------

    public List<ShopProductProxy> GetProductsByCategory(string weight, string categoryId)
    {
        if (_productMap.ContainsKey(weight))
        {
            // Gives an empty list if the weight class has no products in that category, as for a
            // missing weight class.
            return _productMap[weight].Get(categoryId);
        }
        return new List<ShopProductProxy>();
    }

    public ShopProductProxy GetProductById(string productId)
    {
        ShopProductProxy product = null;
        // The null guard is needed because TryGetValue throws on a null key.
        if ((null != productId) && (_productById.TryGetValue(productId, out product)))
        {
            return product;
        }
        return null;
    }

    public ShopProductProxy GetFreeEnergyRecharge(string weight)
    {
        // Builds the weight-prefixed ID the same way ShopItem.FromCSV does, then looks it up.
        string id = weight + "_" + FreeEnergyRechargeId;
        ShopProductProxy product;
        if (_productById.TryGetValue(id, out product))
        {
            return product;
        }
        return null;
    }

    public ShopProductProxy GetFreeKoRecharge(string weight)
    {
        string id = weight + "_" + FreeKORechargeId;
        ShopProductProxy product;
        if (_productById.TryGetValue(id, out product))
        {
            return product;
        }
        return null;
    }

    public ShopItem GetItemById(string productId)
    {
        ShopProductProxy product = null;
        if (null != productId)
        {
            if (_productById.TryGetValue(productId, out product))
            {
                return product.Details;
            }
            else
            {
                // An unknown non-null ID is logged before null is returned; a null ID returns null
                // without logging.
                DbgUtil.Error("ShopItem {0} not found", productId);
            }
        }
        return null;
    }

    public string GetVisualTexture(string productId)
    {
        ShopProductProxy product = null;
        if ((null != productId) && _productById.TryGetValue(productId, out product))
        {
            return product.Details.visualTexture;
        }
        return null;
    }

    public List<ShopItem> GetItemsForOffers()
    {
        // Returns the internal list itself, which ImportProducts clears and refills.
        return _forOffers;
    }

    //--------- SERVER SYNC -----------
    public AsyncCommand Synchronize()
    {
         ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/shop/stocks");
         // The stock handler is attached before Send, and the command is returned so callers can
         // follow its completion.
         cmd.OnComplete += HandleStockUpdateOnComplete;
         cmd.Send();
         return cmd;
    }

    public void UpdateStocks(Dictionary<string,object> result)
    {
        if (result != null) 
        {
            var it = result.GetEnumerator();
            while (it.MoveNext())
            {
                ShopProductProxy product;
                // IDs in the reply that the catalog does not know are skipped. Values go through
                // Convert.ToInt32, so a null value becomes 0.
                if (_productById.TryGetValue(it.Current.Key, out product))
                {
                    product.UpdateCurrentStock(Convert.ToInt32(it.Current.Value));
                }
            }
        }
    }

    public const string CATEGORY_FILTER = "ShopCategoryFilter";
    public const string PantsPrefix = "V_SHORT";
    public const string GlovesPrefix = "V_GLOVE";
    public const string BootsPrefix = "V_SHOE";
    public const string TattooArmPrefix = "V_TATTOO_ARM";
    public const string TattooChestPrefix = "V_TATTOO_CHEST";
    public const string TattooBackPrefix = "V_TATTOO_BACK";
    private const string FreeEnergyRechargeId  = "C_ENERGYRESTORE_FREE";
    private const string FreeKORechargeId = "C_KORESTORE_FREE";


    /// <summary>
    /// These are base IDs; RefreshMapping adds the weight-class prefix before looking them up.
    /// </summary>
    public const string DefaultPants = PantsPrefix + "000";//V_SHORT000";
    public const string DefaultBoots = BootsPrefix + "000"; //"V_SHOE000";
    public const string DefaultGloves = GlovesPrefix +"000"; //"V_GLOVE000";
    public const string DefaultTattooArm = TattooArmPrefix + "255";
    public const string DefaultTattooChest = TattooChestPrefix + "255";
    public const string DefaultTattooBack = TattooBackPrefix + "255";

    public void ImportCategories(string categories)
    {
        // Replaces all previous categories rather than appending to them.
        _categories.Clear();
        CSVImporter importer = new CSVImporter(categories, true, true);
        Category category;
        while (importer.ParseRow<Category>(out category))
        {
            _categories.Add(category);
        }
    }

    public void ImportProducts(string products)
    {
        _products.Clear();
        // Both lists are rebuilt, but the lookup tables keep their old contents until
        // RefreshMapping runs.
        _forOffers.Clear();

        CSVImporter importer = new CSVImporter(products, true, true);
        ShopItem item;
        while (importer.ParseRow<ShopItem>(out item))
        {
            item.PostImport();

            ShopProductProxy p = new ShopProductProxy(item);

            // The proxy reads its own columns from the importer while it is still positioned on
            // this row.
            p.FromCSV(importer);
            _products.Add(p);

            // Offers are collected here straight from the imported details, with no check of the
            // Removed flag.
            if (p.Details.forOffers)
            {
                _forOffers.Add(p.Details);
            }
        }
    }

    public void RefreshMapping()
    {
        // Both tables are rebuilt from scratch from _products.
        _productMap.Clear();
        _productById.Clear();

        foreach(var item in _products)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so every prefixed product
            // ID must be unique.
            _productById.Add( item.ID, item);
        }

        foreach (var item in _products)
        {
            ShopItem details = item.Details;
            // Products are grouped by weight class, then by category inside ProductsList.Add.
            // Removed products are dropped there but still stay in _productById.
            if (_productMap.ContainsKey(details.weight_category))
            {
                _productMap[details.weight_category].Add(details.category, item);
            }
            else
            {
                ProductsList prodList = new ProductsList();
                prodList.Add(details.category, item);
                _productMap[details.weight_category] = prodList;
            }
        }

        // This runs after _productById is complete, because the defaults are resolved through
        // GetProductById.
        foreach (var pm in this._productMap)
        {
            DefaultVisuals dv = new DefaultVisuals();
            // For a weight class W this looks up "W_V_GLOVE000". If that product is absent, the
            // VisualItem is built from null.
            dv.defaultGloveItem = new VisualItem(GetProductById(pm.Key + "_" + ShopCatalog.DefaultGloves),0, false);
            dv.defaultBootsItem = new VisualItem(GetProductById(pm.Key + "_" + ShopCatalog.DefaultBoots), 0, false);
            dv.defaultPantsItem = new VisualItem(GetProductById(pm.Key + "_" + ShopCatalog.DefaultPants), 0, false);
            // With the tattoo default null, GetByItemClass returns null for every class except
            // gloves, shoes and shorts.
            dv.defaultTatooItem = null;
            pm.Value.SetDefaultVisuals(dv);
            // Sorts by item class and then by ascending utility value, following
            // ShopItem.SortByUtilityValue.
            pm.Value.SortCollectables();
        }
    }

    private void HandleStockUpdateOnComplete(AsyncCommand command)
    {
        // The as cast gives null for any non-dictionary result, and UpdateStocks ignores null.
        Dictionary<string, object> response = command.Result as Dictionary<string,object>;
        UpdateStocks(response);
    }
    

    /// <summary>
    /// Products of one weight class: a flat list, a per-category map, consumable collectables and
    /// the default visuals.
    /// </summary>
    private class ProductsList
    {
        private Dictionary<string, List<ShopProductProxy>> mProductMap;
        private List<ShopProductProxy> mProductList;
        private List<ShopItem> mCollectables;
        private DefaultVisuals mDefaultVisuals;

        public ProductsList()
        {
            mProductMap = new Dictionary<string, List<ShopProductProxy>>(10);
            mProductList = new List<ShopProductProxy>(32);
            mCollectables = new List<ShopItem>(16);
        }

        public void Add(string key, ShopProductProxy product)
        {
            // Removed products are left out of all three collections.
            if (product.Removed) { return; }

            mProductList.Add(product);
            if (mProductMap.ContainsKey(key))
            {
                mProductMap[key].Add(product);
            }
            else
            {
                List<ShopProductProxy> productList = new List<ShopProductProxy>(16);
                productList.Add(product);
                mProductMap[key] = productList;
            }

            // Only consumables whose Info is not flagged remove become collectables.
            if ((product.Details.type == ShopItemType.Consumable) && (!product.Info.remove))
            {
                mCollectables.Add(product.Details);
            }
        }

        public List<ShopProductProxy> GetProducts()
        {
            return mProductList;
        }

        public List<ShopProductProxy> Get(string key)
        {
            // Gives an empty list for a category with no products in this weight class.
            List<ShopProductProxy> list;
            if (mProductMap.TryGetValue(key, out list))
            {
                return list;
            }
            // The new empty list is not stored, so adding to it does not change the catalog.
            return new List<ShopProductProxy>();
        }

        public List<ShopItem> GetCollectables()
        {
            return mCollectables;
        }

        public void SetDefaultVisuals(DefaultVisuals dv)
        {
            mDefaultVisuals = dv;
        }

        public void SortCollectables()
        {
            mCollectables.Sort(ShopItem.SortByUtilityValue);
        }

        public VisualItem GetDefaultVisuals(ShopItemClass itemClass)
        {
            return mDefaultVisuals.GetByItemClass(itemClass);
        }
    }

    private class DefaultVisuals
    {
        public VisualItem defaultGloveItem;
        public VisualItem defaultBootsItem;
        public VisualItem defaultPantsItem;
        public VisualItem defaultTatooItem;

        /// <summary>
        /// Gloves, shoes and shorts map to their own fields; every other class falls through to the
        /// tattoo field.
        /// </summary>
        public VisualItem GetByItemClass(ShopItemClass itemClass)
        {
            if (itemClass == ShopItemClass.VisualGloves)
            {
                return defaultGloveItem;
            }
            else if (itemClass == ShopItemClass.VisualShoes)
            {
                return defaultBootsItem;
            }
            else if (itemClass == ShopItemClass.VisualShorts)
            {
                return defaultPantsItem;
            }
            return defaultTatooItem;
        }
    }
}
