/// <summary>
/// ParticipantDetails holds a user's id, name and social id. RankRow adds rank, points and whether
/// the row is the local player, filled either from a full leaderboard entry or from a
/// rank-and-score answer.
/// </summary>
public class ParticipantDetails
{
	public ulong 	userId;
	public string 	name;
	public string 	fbId;
}

public class RankRow : ParticipantDetails, JsonParsable {
	public int		rank;
	public int		points;
	public bool		isPlayer;

	public RankRow() {
		points = -1;
		rank = -1;
		fbId = null;
		name = null;
		isPlayer = false;
	}

	public RankRow(string player, string fbUserId) {
		points = -1;
		rank = -1;
		fbId = fbUserId;
		name = player;
	}

	public void ParseFromJSON(object json) {
		BC_Json.JsonObject data = json as BC_Json.JsonObject;
		rank = data.ParseInt("rank", 0);
		points = data.ParseInt ("score", 0);
		userId = data.ParseULong ("userId", 0L);
		name = data.ParseString("name", null);
		fbId = data.ParseString ("fbUserId", null);
		if (fbId != null && fbId.StartsWith("fb"))
			fbId = fbId.Substring(3);

		isPlayer = false;
	}

	/// <summary>
	/// Updates only rank and points, keeping the name and ids set by the constructor, and marks the
	/// row as the player's.
	/// </summary>
	public void ParseRankScore(object json) {
		BC_Json.JsonObject data = json as BC_Json.JsonObject;
		rank = data.ParseInt("rank", 0);
		points = data.ParseInt ("score", 0);
		isPlayer = true;
	}

}
