using System;
using System.Collections.Generic;
using BC_Json;
using UnityEngine;

/// <summary>
/// The current set of betting matches, with the time the last one was completed and the time a
/// new set can be asked for. JSON: {matches: [BettingMatch], completed, unlock_date}.
/// </summary>
public class BettingData : JsonParsable
{
	public List<BettingMatch> matches = new List<BettingMatch>();
	public DateTime completed;
	public DateTime unlockDate;

	public void ParseFromJSON(object data)
	{
		JsonObject json = data as JsonObject;
		matches = json.ParseListFromJSON<BettingMatch>("matches") ?? new List<BettingMatch>();
		completed = json.ParseTime("completed");
		unlockDate = json.ParseTime("unlock_date");
	}

	public int MatchCount { get { return matches.Count; } }

	public bool CompletedAllBettings { get { return matches.TrueForAll(m => m.played); } }

	public BettingMatch GetMatch(int index)
	{
		return matches[index];
	}

	public int GetMatchIndex(string matchId)
	{
		return matches.FindIndex(m => m.matchId == matchId);
	}

	public BettingMatch GetBetMatchById(string matchId)
	{
		return matches.Find(m => m.matchId == matchId);
	}

	/// <summary>Seconds before a new set can be asked for; 0 or less means now.</summary>
	public int GetRemainingTimeBeforeNewBetting()
	{
		return DateTimeUtils.CeilDeltaSeconds(unlockDate, ChallengeClient.Now);
	}

	/// <summary>Share of the wait still left, in percent rounded up: 1 hour left of 4 gives 25.</summary>
	public int GetRemainingTimePercent()
	{
		return MathUtils.PercentLeft(DateTimeUtils.DeltaSeconds(unlockDate, ChallengeClient.Now), DateTimeUtils.DeltaSeconds(unlockDate, completed));
	}

	/// <summary>Moves the whole wait earlier, like Challenge.ReduceLockTime.</summary>
	public void ReduceUnlockTime(int seconds)
	{
		unlockDate = unlockDate.AddSeconds(-seconds);
		completed = completed.AddSeconds(-seconds);
	}

	public void SetBetResult(BetResult result)
	{
		BettingMatch match = GetBetMatchById(result.matchId);
		if (match != null) {
			match.played = true;
		}
	}
}

/// <summary>
/// A match to bet on: the two boxers and the quote paid on each.
/// JSON: {match_id, fighter1, fighter2 (Character objects), quote1, quote2, played}.
/// </summary>
public class BettingMatch : JsonParsable
{
	public string matchId;
	public Character fighter1;
	public Character fighter2;
	public float quoteFighter1;
	public float quoteFighter2;
	public bool played;

	public void ParseFromJSON(object data)
	{
		JsonObject json = data as JsonObject;
		matchId = json.ParseID("match_id");
		fighter1 = utils.ParseCharacter(json.GetObject("fighter1"), false);
		fighter2 = utils.ParseCharacter(json.GetObject("fighter2"), false);
		quoteFighter1 = json.ParseFloat("quote1", 1f);
		quoteFighter2 = json.ParseFloat("quote2", 1f);
		played = json.ParseBool("played", false);
	}
}

/// <summary>
/// The player's bet on a match: the match (its seed rebuilds the fight), the boxer bet on
/// (fighter, an id), the coins bet and, once fought, the winner's id and the coins won.
/// JSON: {match_id, match_seed, fighter1, fighter2, fighter, bet, gain, winner, match_skip, seen}.
/// </summary>
public class BetActivity : JsonParsable
{
	public string matchId;
	public long matchSeed;
	public Character fighter1;
	public Character fighter2;
	public string fighter;
	public int bet;
	public int gain;
	public string winner;
	public bool matchSkip;
	public bool seen;

	public void ParseFromJSON(object data)
	{
		JsonObject json = data as JsonObject;
		matchId = json.ParseID("match_id");
		matchSeed = json.ParseLong("match_seed", 0);
		fighter1 = utils.ParseCharacter(json.GetObject("fighter1"), false);
		fighter2 = utils.ParseCharacter(json.GetObject("fighter2"), false);
		fighter = json.ParseID("fighter");
		bet = json.ParseInt("bet", 0);
		gain = json.ParseInt("gain", 0);
		winner = json.ParseString("winner", null);
		matchSkip = json.ParseBool("match_skip", false);
		seen = json.ParseBool("seen", false);
	}
}

/// <summary>
/// Outcome of a bet's match: the winner's id and the coins won. JSON: {match_id, winner, gain}.
/// </summary>
public class BetResult : JsonParsable
{
	public string matchId;
	public string winner;
	public int gain;

	public void ParseFromJSON(object data)
	{
		JsonObject json = data as JsonObject;
		matchId = json.ParseString("match_id", null);
		winner = json.ParseString("winner", null);
		gain = json.ParseInt("gain", 0);
	}
}
