/*
 * Reads a challenge result from a JSON dictionary, with defaults for absent fields: false for
 * challenge_lost and -1 for next_match.
 */
using System.Collections.Generic;



public class ChallengeCompletedResult: JsonParsable {

	public bool challenge_lost; 

	public int last_match;
	public int next_match;

	#region implemented abstract members of JsonParsable
	public void ParseFromJSON (object data)
	{
		var parsed			= data as Dictionary<string, object>;

		if (parsed.ContainsKey("challenge_lost"))
		{
			challenge_lost	= JsonUtils.ParseBool	(parsed ["challenge_lost"]);
		}
		else
		{
			challenge_lost	= false;
		}

		if (parsed.ContainsKey("next_match"))
		{
			next_match		= JsonUtils.ParseInt	(parsed ["next_match"]);
		}
		else
		{
			// -1 marks that the response named no next match.
			next_match		= -1;
		}

	}
	#endregion
}
