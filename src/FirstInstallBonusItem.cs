/*
 * Single install bonus item at chain index 0 that always shows the same text and starts
 * unachieved; it becomes redeemable only when a reward is passed in.
 */
using UnityEngine;

public class FirstInstallBonusItem : BonusItem
{
	protected override string GetAchievedString()
	{
		return TextManager.GetText("TXT_fb_bonus");
	}
	
	protected override string GetToAchieveString()
	{
		return TextManager.GetText("TXT_fb_bonus");
	}

	public void RefreshData(RewardManager.Bonus bonus, UserReward reward)
	{
		mBonus = bonus;
		mChainIndex = 0;
		mAchieved = false;
		mReward = reward;
	}


}
