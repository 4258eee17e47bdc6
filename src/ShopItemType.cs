/// <summary>
/// Kind of a shop product: the csv itemType INSTANT, VISUAL or COLLECT (Consumable), or a boxer of
/// the catalogue market (Character) or of the world market (WORLD_CHARACTER).
/// </summary>
public enum ShopItemType
{
	Instant,
	Visual,
	Consumable,
	Character,
	WORLD_CHARACTER
}
