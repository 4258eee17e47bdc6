/*
 * Describes one rank band of a tournament board, parsed from a JSON object. It holds the band's
 * inclusive rank range, whether finishing inside it promotes or demotes the player, and the coins
 * and gems it awards.
 */
using BC_Json;

public class TournamentGroup : JsonParsable
{
	public string id;
	public int minBoardPosition;
	public int maxBoardPosition;
	public bool promoteToNextCategory;
	public bool degradeToPrevCategory;
	public VirtualCurrency.Credits reward = VirtualCurrency.Zero;

	public TournamentGroup()
	{
	}

    public void ParseFromJSON(object data)
    {
        BC_Json.JsonObject info = data as BC_Json.JsonObject;
		
        id = info.ParseString("ID", null);
		minBoardPosition = info.ParseInt ("RankMin", 0);
		maxBoardPosition = info.ParseInt ("RankMax", 0);
		promoteToNextCategory = info.ParseBool ("PromoteNext", false);
		degradeToPrevCategory = info.ParseBool ("DegradePrev", false);
		reward.coins = info.ParseInt ("AwardedCoins", 0);
		reward.gems  = info.ParseInt ("AwardedBucks", 0);
    }
}
