/*
 * Holds one world marketplace listing parsed from a JSON dictionary, with its price, sale period,
 * seller and an optional embedded boxer.
 */
using System;
using System.Collections.Generic;

public class CharacterMarketplaceData : JsonParsable {
	
	public const ShopItemType type = ShopItemType.Character;

	public string id;
	public string promoCode;
	public VirtualCurrency.Credits price;
	public DateTime startDate;
	public DateTime endDate;
	public string sellerID;
	public Character character;

	/// <summary>
	/// Derived from the embedded boxer's Weight, so it needs character to have been parsed.
	/// </summary>
	public string category { get { return character.Weight; } }

	public void ParseFromJSON(object data) { 
		Dictionary<string, object> entry = data as Dictionary<string, object>;
		id = JsonUtils.ParseString (entry ["id"]);
		// The price reads its fields from the whole entry, not from a nested object.
		price.ParseFromJSON (entry);
		startDate = JsonUtils.ParseTime (entry ["startDate"]);
		endDate = JsonUtils.ParseTime (entry ["endDate"]);
		promoCode = JsonUtils.ParseString (entry ["promoCode"]);
		sellerID = JsonUtils.ParseString (entry ["sellerID"]);
		if (entry.ContainsKey ("character")) {
			character = JsonUtils.ParseCharacter (entry ["character"], true, true);
		}
	}
}
