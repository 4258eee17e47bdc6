/*
 * Holds one friend's score, nickname and Facebook user id, read from a JSON object's score, name
 * and fbUserId keys, defaulting to 0 and null.
 */
using UnityEngine;


public class FriendData : JsonParsable
{
	public int points;
	public string userNick;
	public string fbUserId;
	
	public FriendData()
	{
		points = 0;
		fbUserId = null;
		userNick = null;
	}
	
	public void ParseFromJSON(object json)
	{
		BC_Json.JsonObject jsonTable = json as BC_Json.JsonObject;
		points = jsonTable.ParseInt("score", 0);
		userNick = jsonTable.ParseString("name", null);
		fbUserId = jsonTable.ParseString("fbUserId", null);
	}
}
