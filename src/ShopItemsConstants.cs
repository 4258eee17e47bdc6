/*
 * Holds the shop's item-type strings, outfit category ids and limits. It also has static helpers
 * that map between category ids and visual item classes, and that build the name of an empty
 * tattoo for a given weight.
 */
using System;


public struct ShopItemsConstants
{
    public const string Instant = "INSTANT";
    public const string Visual = "VISUAL";
    public const string Collect = "COLLECT";
    public const string ShoesCategory = "ICV_SHOE";
    public const string ShortsCategory = "ICV_SHORT";
    public const string GlovesCategory = "ICV_GLOVE";
    public const string TattooArmCategory = "ICV_TATTOOARM";
    public const string TattooChestCategory = "ICV_TATTOOCEST";
    public const string TattooBackCategory = "ICV_TATTOOBACK";
    /// <summary>
    /// Prefix shared by the three tattoo category ids above.
    /// </summary>
    public const string TattooCategoryPrefix = "ICV_TATTOO";
    public const string EnergyBarCategory = "ICI_BAR";
    public const string TrainingBoostCategory = "ICI_DRINK_TRA";

    public const int MAX_NUM_ACTIONS = 5;
    public const int MAX_VISUAL_ACTIONS = 2;

    // Current game settings have this maximum to be 5
    public const int MAX_ITEM_LEVEL = 5;

    /// <summary>
    /// Gloves, shoes and shorts need an exact match, so ICV_SHORT_FIGHTER returns Unknown. The
    /// tattoo checks only test the start, so any id beginning with ICV_TATTOOARM maps to the arm
    /// class. A null id passes the equality checks and then throws at the first StartsWith.
    /// </summary>
    public static ShopItemClass GetVisualTypeByCategory(string categoryId)
    {
        if (categoryId == ShopItemsConstants.GlovesCategory)
        {
            return ShopItemClass.VisualGloves;
        }
        else if (categoryId == ShopItemsConstants.ShoesCategory)
        {
            return ShopItemClass.VisualShoes;
        }
        else if (categoryId == ShopItemsConstants.ShortsCategory)
        {
            return ShopItemClass.VisualShorts;
        }
        else if (categoryId.StartsWith(ShopItemsConstants.TattooArmCategory))
        {
            return ShopItemClass.VisualTattooArm;
        }
        else if (categoryId.StartsWith(ShopItemsConstants.TattooChestCategory))
        {
            return ShopItemClass.VisualTattooChest;
        }
        else if (categoryId.StartsWith(ShopItemsConstants.TattooBackCategory))
        {
            return ShopItemClass.VisualTattooBack;
        }
        else
            return ShopItemClass.Unknown;
    }

    /// <summary>
    /// Reverses GetVisualTypeByCategory for the six visual classes, returning the base id without
    /// any weight part. Any other class, including Unknown, returns null.
    /// </summary>
    public static string VisualClassToCategory(ShopItemClass itemClass)
    {
        switch (itemClass)
        {
            case ShopItemClass.VisualGloves:
                return GlovesCategory;
            case ShopItemClass.VisualShorts:
                return ShortsCategory;
            case ShopItemClass.VisualShoes:
                return ShoesCategory;
            case ShopItemClass.VisualTattooArm:
                return TattooArmCategory;
            case ShopItemClass.VisualTattooBack:
                return TattooBackCategory;
            case ShopItemClass.VisualTattooChest:
                return TattooChestCategory;
        }
        return null;
    }

    /// <summary>
    /// Example: weight "W" with VisualTattooBack gives "W_V_TATTOO_BACK_EMPTY". Classes other than
    /// the three tattoo classes fall back to "W_V_TATTOO_EMPTY".
    /// </summary>
    public static string EmptyTattooName(String weight, ShopItemClass itemClass)
    {
        switch (itemClass)
        {
            case ShopItemClass.VisualTattooArm:
                return weight + "_V_TATTOO_ARM_EMPTY";
            case ShopItemClass.VisualTattooBack:
                return weight + "_V_TATTOO_BACK_EMPTY";
            case ShopItemClass.VisualTattooChest:
                return weight + "_V_TATTOO_CHEST_EMPTY";
        }
        return weight + "_V_TATTOO_EMPTY";
    }
}
