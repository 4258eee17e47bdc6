/*
 * Holds one world-market listing parsed from JSON, with its price, sale period, seller, and sold
 * and hired flags. CharacterShopQuery requests the listings of one weight category.
 */
using System;

public class WorldMarketData : JsonParsable
{
	public const ShopItemType type = ShopItemType.WORLD_CHARACTER;

	public string id;

	public string promoCode;

	public VirtualCurrency.Credits price;

	public DateTime startDate;

	public DateTime endDate;

	public string sellerID;

	public Character character;

	public bool sold;

	public bool hired;

	/// <summary>
	/// Needs character to be set, since it reads character.Weight.
	/// </summary>
	public string category => character.Weight;

	public void ParseFromJSON(object data)
	{
		BC_Json.JsonObject jsonObject = data as BC_Json.JsonObject;
		id = jsonObject.ParseString("id", null);
		price.ParseFromJSON(jsonObject);
		startDate = jsonObject.ParseTime("startDate");
		endDate = jsonObject.ParseTime("endDate");
		promoCode = jsonObject.ParseString("promoCode", null);
		sellerID = jsonObject.ParseString("sellerID", null);
		sold = jsonObject.ParseBool("sold", false);
		hired = jsonObject.ParseBool("hired", false);
		// The character is parsed only when present in the JSON; otherwise it keeps its previous
		// value.
		if (jsonObject.ContainsKey("character"))
		{
			character = BC_Json.utils.ParseCharacter(jsonObject.GetObject("character"), false, false);
		}
	}
}
internal class CharacterShopQuery : ChallengeCommand
{
	public CharacterShopQuery(string weightCategory)
		: base(HttpVerb.Get, "/marketplace/world/browse")
	{
		SetArg("category", weightCategory);
	}
}
