/*
 * Holds a career championship's category id, next and running challenge numbers, and a status
 * value, all read from a JSON dictionary.
 */
using System.Collections.Generic;

public class CareerChamp: JsonParsable {

	public string category_id;
	public int running_challenge;
	public int next_challenge;
	public int challenges_status;

	#region implemented abstract members of JsonParsable
	public void ParseFromJSON (object data)
	{
		// A missing key makes the dictionary indexer throw KeyNotFoundException.
		Dictionary<string, object> result 	= data as Dictionary<string, object>;
		
		category_id							= JsonUtils.ParseString(result["category"]);
		next_challenge						= JsonUtils.ParseInt(result["next"]);
		running_challenge					= JsonUtils.ParseInt(result["running"]);
		challenges_status					= JsonUtils.ParseInt(result["status"]);
		
	}
	#endregion
}
