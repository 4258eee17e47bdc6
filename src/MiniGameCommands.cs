/*
 * Builds the mini-game commands: a GET for their status, and POSTs that start, unlock or complete
 * one. Each POST has the activity id in its path and sends the character id as a form argument.
 * Start and unlock keep the activity in minigame for the caller.
 */
using System.Collections.Generic;
using System.Text;

public class GetMiniGameStatus : ChallengeCommand
{
	public GetMiniGameStatus() : base(HttpVerb.Get, "/minigames/status")
	{
	}
}

public class MiniGameStarted : ChallengeCommand
{
    public TrainingActivity minigame;
    
    public MiniGameStarted(TrainingActivity info, Character character) : base(HttpVerb.Post)
    {
		minigame = info;
		Path = string.Format("/minigames/{0}/start", info.id);
		SetArg("character", character.id);
    }
}

public class MiniGameCompleted : ChallengeCommand
{
	public MiniGameCompleted(TrainingActivity info, MiniResults miniResults, Character character) : base(HttpVerb.Post)
	{
		Path = string.Format("/minigames/{0}/completed", info.id);
		
		// Flattens the stat gains into alternating names and values, e.g. {str:2, spd:1} gives
		// "str,2,spd,1", in the dictionary's enumeration order.
		StringBuilder sb = new StringBuilder();

		foreach (KeyValuePair<string, int> stat in miniResults.statsGains)
		{
			sb.Append(stat.Key);
			sb.Append(',');
			sb.Append(stat.Value);
			sb.Append(',');
		}

		// Drops the final comma. With no gains, stats is sent as an empty string.
		if (sb.Length > 0)
			sb.Remove(sb.Length - 1, 1);
		SetArg("character", character.id);
		SetArg("performance", miniResults.performance.ToString());
		SetArg("stats", sb.ToString());
	}
}

public class MiniGameUnlock : ChallengeCommand
{
    public TrainingActivity minigame;
	
	public MiniGameUnlock(TrainingActivity info, Character character) : base(HttpVerb.Post)
	{
		minigame = info;
		Path = string.Format("/minigames/{0}/unlock", info.id);
		SetArg("character", character.id);
	}
}
