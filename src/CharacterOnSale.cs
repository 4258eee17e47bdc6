/*
 * Data types for selling boxers: sale promotions loaded from a CSV descriptor whose prices are
 * later overwritten from JSON, the price options a seller chooses, and a sale record with current,
 * on-sale, active and sold flags. CharacterOnSale.ParseFromJSON fills a record from server data,
 * after which the character manager links the character and timer. SortValue turns the flags into
 * a single ordering key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BC_Json;

public class SellPromotion : BaseItemWithIcon
{
    public VirtualCurrency.Credits price;
    /// <summary>
    /// Set in LoadDescriptor to the promotion's position in load order.
    /// </summary>
    public int index; // for slider

    public override void FromCSV(CSVImporter importer)
    {
        base.FromCSV(importer);
        // Missing price columns default to 0.
        price.coins = importer.GetInt("price.coins", 0);
        price.gems = importer.GetInt("price.gems", 0);
    }
}

public class SellPromotionList : JsonParsable
{
    private List<SellPromotion> _promotions;
    /// <summary>
    /// Keyed by promotion id; SortedList.Add throws on a duplicate id.
    /// </summary>
    private SortedList<string,SellPromotion> _sorted;

    public SellPromotionList()
    {
        _promotions = new List<SellPromotion>();
        _sorted = new SortedList<string, SellPromotion>();
    }

    public void LoadDescriptor( string data )
    {
        _promotions.Clear();
        _sorted.Clear();
        CSVImporter importer = new CSVImporter( data,  true, true);     
        SellPromotion item;
        while( importer.ParseRow<SellPromotion>(out item))
        {
            // Taken before the Add, so index equals the list position that GetPromotionIndex
            // returns.
            item.index = _promotions.Count;
            _promotions.Add(item);
            _sorted.Add(item.id, item);
        }     
    }
    public SellPromotion GetPromotionById(string promoCode)
    {
        if( _sorted.ContainsKey(promoCode))
        {
            return _sorted[promoCode];
        }
        return null;
    }

    public int GetPromotionIndexById(string promoCode)
    {
        // Returns -1 when no promotion has that id.
        return _promotions.FindIndex(promo => promo.id == promoCode);
    }

    public int GetPromotionIndex(SellPromotion promotion)
    {
        return _promotions.IndexOf(promotion);
    }

    public int Count { get { return _promotions.Count;}}

    public SellPromotion this[int index]
    {
        get { return _promotions[index]; }
        set { _promotions[index] = value; }
    }

    public void ParseFromJSON(object data)
    {
        JsonObject promoData = data as JsonObject;
        // The three lists are parallel: coins[i] and gems[i] price promotions[i]. A code that was
        // not loaded makes the _sorted indexer throw KeyNotFoundException, so LoadDescriptor must
        // run first.
        IList<object> prices = promoData.GetList("promotions");
        IList<object> coins = promoData.GetList("coins");
        IList<object> gems = promoData.GetList("gems");
        for (int i = 0; i < prices.Count; ++i)
        {
            string promoCode = (prices[i] as string);
            _sorted[promoCode].price.coins = utils.ParseInt(coins[i]);
            _sorted[promoCode].price.gems = utils.ParseInt(gems[i]);
        }
    }
}

[Serializable]
public class CharacterSaleOptions : JsonParsable
{
    public SellPromotion promotion;
    public int coins;
    public int gems;

    public CharacterSaleOptions()
    {
    }

    public void ParseFromJSON(object data)
    {
        JsonObject optionInfo = data as JsonObject;
        coins = optionInfo.ParseInt("coins");
        gems = optionInfo.ParseInt("gems");
        string promoCode = optionInfo.ParseString("promoCode");
        // An empty or absent code leaves the previous promotion in place; an unknown code sets it
        // to null.
        if (promoCode != null && promoCode != string.Empty)
            promotion = GameDatabase.Instance.Promotions.GetPromotionById(promoCode);

    }

    public void Copy(CharacterSaleOptions other)
    {
        // A null source resets the options to zero prices and no promotion.
        if (other != null)
        {
            promotion = other.promotion;
            coins = other.coins;
            gems = other.gems;
        }
        else
        {
            coins = 0;
            gems = 0;
            promotion = null;
        }
    }
}

[Serializable]
public class CharacterOnSale : JsonParsable
{
    public string saleId;
    public string characterId;
    public Character character;
    public CharacterSaleOptions options;
    public DateTime startDate;
    public DateTime endDate;

    /// <summary>
    /// Not serialized; assigned by the character manager when the sale becomes active.
    /// </summary>
    [NonSerialized]
    public ManagedTimer timer;

    [SerializeField]
    private bool sold = false;
    [SerializeField]
    private bool current = false;
    [SerializeField]
    private bool onSale = false;
    [SerializeField]
    private bool valid = false;

    public CharacterOnSale()
    {
        options = new CharacterSaleOptions();
        // Server records start as current here; ParseFromJSON clears that flag again.
        current = true;
    }

    public CharacterOnSale(Character userCharacter, bool isCurrent)
    {
        options = new CharacterSaleOptions();
 
        character = userCharacter;
        characterId = userCharacter.id;

        current = isCurrent;
        onSale = false;
        valid = false;
        saleId = null;
    }

    public CharacterOnSale(bool friendMarket)
    {
        options = new CharacterSaleOptions();

        character = null;

        current = false;
        onSale = false;
        valid = false;
        saleId = null;
    }

    /// <summary>
    /// Clears sale state and prices but keeps the character and the current flag.
    /// </summary>
    public void Reset()
    {
        onSale = false;
        valid = false;
        saleId = null;
        options.coins = 0;
        options.gems = 0;
        options.promotion = null;
    }

    public string name { get { return saleId; } }

    public bool HasPromotion()
    {
        // A promotion whose id is "NO_PROMOTION" counts as having no promotion.
        return valid && options.promotion != null && options.promotion.id != "NO_PROMOTION";
    }

    public bool HasValidPrice()
    {
        // Requires both coins and gems to be non-zero, as well as an active sale.
        return valid && options.coins != 0 && options.gems != 0;
    }

    public bool IsActive { get { return valid; } set { valid = value; } }
    public bool IsOnSale { get { return onSale; } set { onSale = value; } }
    public bool IsSold { get { return sold; } set { sold = value; } }
    public bool IsToSell { get { return !onSale; } }
    /// <summary>
    /// Only valid once a timer has been assigned; before that, timer is null.
    /// </summary>
    public int TimeLeft { get { return timer.RemainingSeconds; } }

    public string category { get { return character.Weight; } }

    /// <summary>
    /// Checks run in this order, so the first match wins: current 1, not on sale 10, sold 100000,
    /// active 100, otherwise 1000. For example, a sold record that is also current yields 1.
    /// </summary>
    public int SortValue()
    {
        if (current) return 1;
        if (!onSale) return 10;
        if (IsSold) return 100000;
        if (IsActive) return 100;
        return 1000;
    }

    public void Invalidate()
    {
        valid = false;
    }

    public void ParseFromJSON( object data )
    {
        JsonObject json = data as JsonObject;
        saleId = json.ParseString("id");
        characterId = json.ParseString("character_id");       
        options.ParseFromJSON(json);
        startDate = json.ParseTime("startDate");
        endDate = json.ParseTime("endDate");
        sold = json.ParseBool("sold");
        // Parsed records are always on sale and never current; the active flag is left for the
        // caller to set.
        onSale = true;
        current = false;
    }
}
