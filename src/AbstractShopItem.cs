using System.Linq;

using UnityEngine;


public abstract class AbstractShopItem : BaseItemWithIcon
{
    // it's a type directly, taken from Inventory or Delivery item
    public ShopItemType type;
    // it's itemType from the csv, based on which we convert into the above type
    public string itemType;

    // Corresponds to a slot in the outfit for instance ("ICV_GLOVE")
    public string category;
    // Weight category that, combined with Category, defines a slot in the outfit ex. ICV_SHORT_FIGHTER or ICV_SHOE_RAT
    public string weight_category;

    protected AbstractShopItem()
    {
    }

    public override void FromCSV(CSVImporter importer)
    {
        // Base fields are read first; the reads below only add shop-specific columns.
        base.FromCSV(importer);

        itemType = importer.TryGetString("itemType");
        icon_small = importer.TryGetString("icon_small");

        category = importer.TryGetString("category");
        weight_category = importer.TryGetString("weight_category");
    }

    /// <summary>
    /// Must run after FromCSV, because it converts the itemType read there. COLLECT becomes
    /// Consumable. An unknown itemType is logged and treated as Visual, so import continues.
    /// </summary>
    public virtual void PostImport()
    {
        switch (itemType)
        {
            case ShopItemsConstants.Instant:
                type = ShopItemType.Instant;
                break;
            case ShopItemsConstants.Visual:
                type = ShopItemType.Visual;
                break;
            case ShopItemsConstants.Collect:
                type = ShopItemType.Consumable;
                break;
            default:
                DbgUtil.Error("Unknown item type {0}", itemType);
                type = ShopItemType.Visual;
                break;
        }
    }
}
