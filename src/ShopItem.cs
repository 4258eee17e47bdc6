/*
 * Defines shop items read from CSV. ShopItem adds an item class, limits, an offer flag and up to
 * five actions to the shared shop fields. Each action carries per-level upgrade values and a
 * descriptor from the game's action database. FromCSV prefixes the ID with the weight class and
 * works out itemClass: visual items from their category, other items from their first action's
 * descriptor. SortByUtilityValue orders items by class and then by utility.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemAction
{
    public string name;
    public int[] updgradeValues;
    public ItemActionDescriptor descriptor;
}


public class ShopItem : AbstractShopItem
{
    public ShopItemClass itemClass;
    public string item_base_id;
    public string visualTexture;
    public string train_cat;

    public int limit_level;
    public int utilityValue;
    public int maxPerCharacter; //max count of item per character
    public bool sponsored;
    public bool forOffers;
    public List<ItemAction> actions;

    public override void FromCSV(CSVImporter importer)
    {
        base.FromCSV(importer);
        // The base ID is kept before the ID gets its weight-class prefix.
        item_base_id = id;
        this.visualTexture = importer.TryGetString("visual_texture");
        limit_level = importer.TryGetInt("limit_level");

        utilityValue = importer.GetInt("utilityValue", 0);
        maxPerCharacter = importer.GetInt("maxCount", 0);
        this.train_cat = importer.TryGetString("train_cat");
        // An item counts as sponsored when its base ID ends in "FREE".
        this.sponsored = item_base_id.EndsWith("FREE");
        this.forOffers = importer.GetBool("for_offer");
        // For weight class W and ID "V_GLOVE000" this gives "W_V_GLOVE000", the form ShopCatalog
        // looks up.
        id = weight_category + "_" + id;
        this.ParseActions(importer);
        base.PostImport();

        if (this.type == ShopItemType.Visual)
        {
            this.itemClass = ShopItemsConstants.GetVisualTypeByCategory(category);
        }
        else
        {
            // Only the first action decides the class, and the checks run in order, so restore
            // wins over the others. An item with no actions keeps the default itemClass.
            if (this.actions.Count > 0)
            {
                if (this.actions[0].descriptor.restore)
                {
                    // An Instant restore item becomes InstantEnergy; a restore item of any other
                    // type becomes CollectEnergyRestore.
                    if (this.type == ShopItemType.Instant)
                    {
                        this.itemClass = ShopItemClass.InstantEnergy;
                    }
                    else
                    {
                        this.itemClass = ShopItemClass.CollectEnergyRestore;
                    }
                }
                else if (this.actions[0].descriptor.koRestore)
                {
                    this.itemClass = ShopItemClass.CollectKORestore;
                }
                else if (this.actions[0].descriptor.boost)
                {
                    this.itemClass = ShopItemClass.CollectStatsBoost;
                }
                else if (this.actions[0].descriptor.gain)
                {
                    this.itemClass = ShopItemClass.InstantTraining;
                }
                else if (this.actions[0].descriptor.fightParam != null)
                {
                    this.itemClass = ShopItemClass.CollectFightingBoost;
                }
                else
                {
                    DbgUtil.Error("INVALID ACTION {0}", this.actions[0].name);
                }
            }
        }
    }

    void ParseActions(CSVImporter importer)
    {
        this.actions = new List<ItemAction>(5);
        int index = 0;
        // Reads action1 to action5 and stops at the first empty or missing name.
        while (++index <= 5)
        {
            string field_action = "action" + index.ToString();
            List<int> fields = importer.GetFields(field_action);

            // The first column index returned for that name supplies the action's name.
            string actionName = importer.GetString(fields[0]);
            if (actionName == null || actionName.Length == 0) { break; }
            ItemAction action = new ItemAction();
            action.name = actionName;

            string field_actionValue = field_action + "value";

            // Every column returned for the "actionNvalue" name becomes one upgrade value, and its
            // cell is read with a default of 0.
            List<int> values = importer.GetFields(field_actionValue);

            action.updgradeValues = new int[values.Count];
            for (int j = 0; j < values.Count; j++)
            {
                action.updgradeValues[j] = importer.GetInt(values[j],0);
            }

            action.descriptor = Singleton<GameDatabase>.Instance.Actions.GetAction(actionName);
            this.actions.Add(action);
        }
    }

    public bool IsUpgradable()
    {
        return (this.type == ShopItemType.Visual);
    }

    /// <summary>
    /// Lower item class comes first, then lower utility. For example, two items of the same class
    /// with utility 3 and 5 give -1, so the first one sorts earlier.
    /// </summary>
    public static int SortByUtilityValue(ShopItem x, ShopItem y)
    {
        if (y.itemClass > x.itemClass)
        {
            return -1;
        }
        else if (y.itemClass < x.itemClass)
        {
            return 1;
        }

        if (x.utilityValue < y.utilityValue)
        {
            return -1;
        }
        else if (x.utilityValue > y.utilityValue)
        {
            return 1;
        }
        return 0;
    }    
}
