/// <summary>
/// What a shop item does. The order matters: ShopItem.SortByUtilityValue sorts by it (visual items,
/// then instant ones, then collectables); Unknown (0) is the class of items without an action.
/// </summary>
public enum ShopItemClass
{
	Unknown,
	VisualGloves,
	VisualShoes,
	VisualShorts,
	VisualTattooArm,
	VisualTattooBack,
	VisualTattooChest,
	InstantEnergy,
	InstantTraining,
	CollectEnergyRestore,
	CollectKORestore,
	CollectStatsBoost,
	CollectFightingBoost
}
