using UnityEngine;
using System;

/// <summary>
/// Represents status of a minigame for the current day for a specific square
/// </summary>
public class MinigameStatus : JsonParsable {

	public string miniId;
	public string characterId;
	public int counter; // number of runs used today
	public DateTime nextAvailableDate; // When the mini-game will be available again
	public DateTime completedTime; // Last date the minigame was played
	public DateTime started; // Last date the minigame was started

	public void ParseFromJSON(object data) {
		BC_Json.JsonObject j = data as BC_Json.JsonObject;
		counter = j.ParseInt("counter", 0);
		nextAvailableDate = j.ParseTime("nextAvailableDate");
		started = j.ParseTime("started");
	}

	/// <summary>
	/// Locked while any part of a second remains before nextAvailableDate.
	/// </summary>
	public bool IsLocked() {
		DateTime now = ChallengeClient.Now;
		float remainingTimeSeconds = DateTimeUtils.DeltaSeconds(nextAvailableDate, now);
		int seconds = Mathf.CeilToInt(remainingTimeSeconds);
		return seconds > 0;
	}

	/// <summary>
	/// Clears the wait and today's run count.
	/// </summary>
	public void Unlock() {
		nextAvailableDate = DateTime.MinValue;
		counter = 0;
	}
}
