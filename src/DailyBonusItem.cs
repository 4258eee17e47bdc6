/*
 * Daily bonus entry whose label names its 1-based day number. It picks the singular text key for
 * day 1 and the plural key for later days, and its achieved and to-achieve texts are identical.
 */
using UnityEngine;

public class DailyBonusItem : BonusItem
{
	protected override string GetAchievedString()
	{
		// mChainIndex 0 becomes day 1, and index 4 becomes day 5.
		int numDay = mChainIndex + 1;
		
		if (numDay > 1)
		{
			return TextManager.GetFormattedText("TXT_bonus_daily_days",  numDay);
		}
		else
		{
			return TextManager.GetFormattedText("TXT_bonus_daily_day",  numDay);
		}
	}

	protected override string GetToAchieveString()
	{
		int numDay = mChainIndex + 1;

		if (numDay > 1)
		{
			return TextManager.GetFormattedText("TXT_bonus_daily_days",  numDay);
		}
		else
		{
			return TextManager.GetFormattedText("TXT_bonus_daily_day",  numDay);
		}
	}

	public void RefreshData(RewardManager.Bonus bonus, int chainPosition, int currentLevel, UserReward reward)
	{
		mBonus = bonus;
		// Entries before the user's current chain level count as achieved.
		mAchieved = chainPosition < currentLevel;
		mReward = reward;
		mChainIndex = chainPosition;
	}
}
