/// <summary>
/// Holds fixed string keys, mostly slash-separated paths, so every user refers to the same text;
/// entries containing {0} or {1} are composite-format templates that must be filled before use.
/// </summary>
public class MenuContextConstants
{
	public const string CharacterViewData = "CharacterViewData";

	public const string BettingSelection = "Betting/Selection";

	public const string ChallengeContainer = "Challenges/Category";
	/// <summary>
	/// The two arguments land in reverse order: string.Format(ChallengeSelection, "a", "b") yields
	/// "Challenges/b/a/Challenge", while the match template below puts {0} first.
	/// </summary>
	public const string ChallengeSelection = "Challenges/{1}/{0}/Challenge";
	public const string ChallengeMatchSelection = "Challenges/{0}/{1}/Match";

	public const string ShopCategory = "Shop/Category";
	/// <summary>
	/// Passing 5 to string.Format yields "Shop/Category/5/Item".
	/// </summary>
	public const string ShopProduct = "Shop/Category/{0}/Item";
	public const string ShopFilter = "Shop/Filter";
	public const string ShopCategoryMask = "Shop/Category/Mask";
	public const string ShopWeightCategory = "Shop/WeightCategory";

	public const string FriendSelection = "Friends/Selected";

	public const string TrainingContainer = "Training/selection";
	public const string TrainingActivity = "Training/{0}/Activity";
	/// <summary>
	/// These activity keys have no placeholder and are used exactly as written.
	/// </summary>
	public const string TrainingCurrentActivity = "Training/Activity/TrainingId";
	public const string TrainingCurrentCategory = "Training/Activity/TrainingCat";

	public const string CurrencyType = "Credits/Currency";

	public const string MarketBaseSelection = "Market/Base/product";
	public const string MarketBaseSelectionIndex = "Market/Base/index";
	public const string SellMarketCurrent = "Market/Sell/Selection";
	public const string SellMarketCharacter = "Market/Sell/Character";
	
	public const string TutorText = "Tutor/text";
	public const string ShowTrainingArrow = "ShowTrainingArrow";
	public const string BoxerSelFreeSlotMode = "BoxerSelFreeSlotMode";
	public const string BoxerSelFocus = "BoxerSeleFocus";
	public const string CreditShopEntrance = "CreditShopFrom";
}
