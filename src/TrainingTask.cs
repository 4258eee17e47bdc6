/*
 * Timer for one training a character is running, keyed in the timer base by the category id. It
 * keeps the category, sub-activity, character, gains and the boost in effect at creation, and
 * builds the start, consume and quick-complete commands for itself. isBoosted is fixed at
 * construction from whether a boost was given. GetTotalTrainingLevelGain projects XP as
 * TrainingActivity does but uses the task's own gains and stored boost, without the minigame
 * multiplier.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingTask : ManagedTimer
{
	readonly TrainingCategory _activity;
	readonly TrainingActivity _subActivity;
	Character _character;
    SortedList<string, int> _gains;
	TrainingBoost _boost;
	string category;
	bool _boosted;
	
	public TrainingTask( TrainingCategory activity, TrainingActivity subActivity, Character character, SortedList<string, int>gains, TrainingBoost trainingBoost ) : base(activity.id)
	{
		_activity = activity;
		_subActivity = subActivity;
		_character = character;
		_gains = gains;
		_boost = trainingBoost;
		_boosted = !(trainingBoost == null);
	}

	/// <summary>
	/// Raised by NotifyConsumed with this task.
	/// </summary>
	public event System.Action<TrainingTask> onConsumed;

	public Character character
	{
        get { return _character; }
	}

    public TrainingCategory activity
	{
		get { return _activity; }
	}
	
	public SortedList<string, int> gains
	{
        get { return _gains; }
	}

	public TrainingBoost boosts
	{	
		get { return _boost; }
	}

    public TrainingActivity subActivity
	{
		get { return _subActivity; }
	}
		
	public ChallengeCommand CreateStartCommand()
	{
		return new TrainingStart(this);
	}
	
	public ChallengeCommand CreateConsumeCommand() 
	{
		return new TrainingConsume(this);
	}
	
	public ChallengeCommand CreateQuickCompleteCommand()
    {
        return new TrainingQuickComplete(this);
    }

    public bool isBoosted
	{
		get { return _boosted; }
	}

	public void NotifyConsumed()
	{
		if (onConsumed != null)
			onConsumed(this);
	}
	
	public int GetTotalTrainingLevelGain(Character boxer)
	{
		int result = 0;
		int multiplier = Singleton<GameDatabase>.Instance.TrainingMultipliers.GetGainMultiplier(boxer.Weight, boxer.trainingLevel);
		
		foreach(KeyValuePair<string, int> gain in gains)
		{
			if (gain.Value == 0)
				continue;

			string stat = gain.Key;
			int possibleGain = gain.Value * multiplier / 100;
			int boostGain = _boost == null ? 0 : _boost.GetBoost(stat);
			possibleGain = TrainingActivity.GetGainValue(possibleGain, boostGain);

			// Sums what each stat's TryEarnXp returns for the boosted, multiplied gain.
			result += boxer.GetStat(stat).TryEarnXp(possibleGain);
		}
		
		return result;
	}
}
