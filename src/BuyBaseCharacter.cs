/*
 * Asks the server to buy a base-marketplace offer with the player's chosen name, alias, nation and
 * custom code. The response gives back the resulting character id and a stocks object.
 */
using System.Collections.Generic;

internal class BuyBaseCharacterResponse : JsonParsable
{
	public Dictionary<string, object> stocks;

	public string characterId;

	public void ParseFromJSON(object data)
	{
		BC_Json.JsonObject jsonObject = data as BC_Json.JsonObject;
		characterId = jsonObject.ParseString("character", null);
		stocks = jsonObject.GetObject("stocks");
	}
}
internal class BuyBaseCharacter : ChallengeCommand
{
	public BuyBaseCharacter(string characterId, string name, string alias, string nation, string customCode)
		: base(HttpVerb.Post, "/marketplace/base/buy")
	{
		SetArg("character", characterId);
		SetArg("name", name);
		SetArg("alias", alias);
		SetArg("nation", nation);
		SetArg("custom", customCode);
	}
}
