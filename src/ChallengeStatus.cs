/*
 * Holds a challenge's match position, seeds and rematch flags, filled from JSON by ParseFromJSON.
 * numVictories and current_match are never read from the JSON. Reset clears the match counters and
 * seeds but leaves rematch and numVictories as they are.
 */
using UnityEngine;

public class ChallengeStatus {
	public int current_match;
	public int next_match;
	public int numVictories; // Not represented in json data
	public long challengeSeed;
	public long matchSeed;
	public bool[] rematch;

	public ChallengeStatus() {
		next_match = 0;
		current_match = 0;
		challengeSeed = 0;
		matchSeed = 0;
		rematch = null;
	}

	public void ParseFromJSON(BC_Json.JsonObject jsonData) {
		next_match = jsonData.ParseInt("next_match", 0);
		challengeSeed = jsonData.ParseLong("challenge_seed", 0);
		matchSeed = jsonData.ParseLong("match_seed", 0);
		rematch = jsonData.ParseBoolArray("rematch");
	}

	public void Reset() {
		next_match = 0;
		current_match = 0;
		challengeSeed = 0;
		matchSeed = 0;
	}
}
