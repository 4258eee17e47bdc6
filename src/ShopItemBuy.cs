/*
 * Posts a shop purchase to a path chosen from the product's item class or type, with the product
 * ID as the last path segment.
 */
using BC_Json;

public class ShopItemBuy : ChallengeCommand
{
	private ShopProductProxy product; 
	 
	public ShopItemBuy(ShopProductProxy prod) : base(HttpVerb.Post)
	{
		product = prod;	
		MakePath();
	}
	
	public ShopProductProxy	Product
  {
		get { return product; }
  }
     
	/// <summary>
	/// Item class is checked before type, so an instant energy or training item uses its own path
	/// even if it is also a consumable. A product matching no case leaves Path unchanged.
	/// </summary>
	private void MakePath()
  {
		if (product.Details.itemClass == ShopItemClass.InstantEnergy) 
        {
			Path = "/shop/items/energy/" + product.ID;
		}
		else if (product.Details.itemClass == ShopItemClass.InstantTraining) 
        {
			Path = "/shop/items/boosts/" + product.ID;
		} 
        else if (product.Details.type == ShopItemType.Consumable) 
        {
			Path = "/shop/items/fight/" + product.ID;
		} 
        else if (product.Details.type == ShopItemType.Visual) 
        {
			Path = "/shop/items/visual/" + product.ID;
		} 
    }	
}
