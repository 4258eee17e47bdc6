/*
 * On click, opens the shop category that matches the configured item type by passing a fixed
 * category key to Shorcuts.GoToShopCategories; a type without a case does nothing.
 */
using UnityEngine;

public class GoToShopButton : MonoBehaviour
{
    public ShopItemType itemType;

    void OnClick()
    {
        switch(itemType)
        {
            case ShopItemType.Consumable:
                Shorcuts.GoToShopCategories("COLLECT");
                break;
            case ShopItemType.Instant:
                Shorcuts.GoToShopCategories("INSTANT");
                break;
            case ShopItemType.Visual:
                Shorcuts.GoToShopCategories("VISUAL");
                break;
        }
    }
}
