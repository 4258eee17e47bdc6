/*
 * Builds the POST commands for an arena challenge: start it, quick-unlock it, start a match, send
 * match results, complete the match and complete the challenge. Every command sends its ids as
 * form arguments through SetArg. Two commands keep the Challenge they were built from in
 * descriptor, so the caller can match the reply to it. MatchCompletedResult and
 * ChallengeCompletedStatus copy fields out of a BC_Json object given as the parsed reply.
 */
using System.Collections.Generic;

public class ChallengeStart : ChallengeCommand
{
	public Challenge descriptor;

	public ChallengeStart(Challenge challenge) : base(HttpVerb.Post, "/challenges/arena/start")
	{
		descriptor = challenge;
		// The character id is taken from the challenge's Player, so a challenge must have its
		// player set before it is started.
		SetArg("category_id", challenge.CategoryId);
		SetArg("challenge_id", challenge.ChallengeId);
		SetArg("character_id", challenge.Player.id);
	}

}


public class ChallengeCompleted : ChallengeCommand
{
		public ChallengeCompleted(string challenge_id, string character_id) : base(HttpVerb.Post)
		{
			Path = "/challenges/arena/completed";
			SetArg("challenge_id", challenge_id);
			SetArg("character_id", character_id);
		}
}

class ChallengeQuickUnlock : ChallengeCommand
{

	public Challenge descriptor;

	public ChallengeQuickUnlock(Challenge challenge) : base(HttpVerb.Post)
	{
		descriptor = challenge;
		Path = "/challenges/arena/quick_unlock";
		SetArg("challenge_id", descriptor.ChallengeId);
		SetArg("character_id", descriptor.Player.id);
	}

}


public class ChallengeFightMatch : ChallengeCommand
{
	private List<string> _equippedItems;

	/// <summary>
	/// match_id goes through the int overload of SetArg, so it is sent as its decimal string, e.g.
	/// 3 becomes "3".
	/// </summary>
	public ChallengeFightMatch(string challenge_id, string character_id, int match_id) : base(HttpVerb.Post)
	{
		Path = "/challenges/match/start";
		SetArg("challenge_id", challenge_id);
		SetArg("character_id", character_id);
		SetArg("match_id",match_id);
	}

}

public class ChallengeSetResults : ChallengeCommand
{
	public ChallengeSetResults(string challenge_id, string character_id, int match_id, string results) : base(HttpVerb.Post)
	{
		Path = string.Format("/challenges/match/results");
		SetArg("challenge_id", challenge_id);
		SetArg("character_id", character_id);
		SetArg("match_id",match_id);
		// The whole set of results travels as one opaque string under match_results.
		SetArg("match_results", results);
	}
}

public class MatchCompletedResult :JsonParsable
{
	public bool challenge_lost;
	public bool challenge_won;
	public int last_match;
	public int next_match;


	public MatchCompletedResult()
	{
	}

	/// <summary>
	/// Reads only the three keys below. last_match is not read here and keeps its default of 0.
	/// </summary>
	public void ParseFromJSON(object data)
	{
		BC_Json.JsonObject jobject = data as BC_Json.JsonObject;
		challenge_lost = jobject.ParseBool("challenge_lost", false);
		challenge_won = jobject.ParseBool("challenge_won", false);
		next_match = jobject.ParseInt("next_match", -1);
	}

}

public class ChallengeCompletedStatus :JsonParsable
{

	public BC_Json.JsonObject scores;
	public string[] earnBelts;
	public int earnedXp;
	public BC_Json.JsonObject next_challenge;
	public bool new_challege_set;
	public BC_Json.JsonObject injury;

	public ChallengeCompletedStatus()
	{
	}

	/// <summary>
	/// scores, next_challenge and injury are kept as raw JSON objects for the caller to read
	/// further.
	/// </summary>
	public void ParseFromJSON(object data)
	{
		BC_Json.JsonObject jobject = data as BC_Json.JsonObject;
		// The indexer result is cast with as, so a "scores" value that is not a JSON object leaves
		// scores null.
		scores = jobject["scores"] as BC_Json.JsonObject;
		earnBelts = jobject.ParseStringArray("earn_belts");
		// XP is read from the camelCase key earnedXp, unlike the snake_case keys around it.
		earnedXp = jobject.ParseInt("earnedXp", 0);
		next_challenge = jobject.GetObject("next_challenge");
		new_challege_set = jobject.ParseBool("new_challenge_set", false);
		injury = jobject.GetObject("injury");
	}

}

public class ChallengeBattleCompleted : ChallengeCommand
{
	public ChallengeBattleCompleted(string challenge_id, string character_id) : base(HttpVerb.Post, "/challenges/match/completed")
	{
		SetArg("challenge_id", challenge_id);
		SetArg("character_id", character_id);
	}
}
