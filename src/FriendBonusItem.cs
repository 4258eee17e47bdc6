/*
 * Friend-chain bonus item whose texts come from the chain entry at mChainIndex. Once achieved, it
 * shows the number of friends required, singular or plural. Otherwise it shows how many more
 * friends are still needed, based on BonusData's friendBonusAdded.
 */
using UnityEngine;


public class FriendBonusItem : BonusItem
{
	public void RefreshData(RewardManager.Bonus bonus, int chainPosition, int currentLevel, UserReward userReward)
	{
		mBonus = bonus;
		mChainIndex = chainPosition;
		mAchieved = chainPosition < currentLevel;
		mReward = userReward;
	}

	protected override string GetAchievedString()
	{	
		int friends = Singleton<RewardManager>.Instance.FriendChain[mChainIndex].num_friends;

		if (friends > 1)
		{
			return TextManager.GetFormattedText("TXT_bonus_friends_total", friends);
		}
		else
		{
			return TextManager.GetFormattedText("TXT_bonus_friend_total", friends);
		}
	}
	
	protected override string GetToAchieveString()
	{
		int friends = Singleton<RewardManager>.Instance.FriendChain[mChainIndex].num_friends;
		int friendsInvited = Singleton<RewardManager>.Instance.BonusData.friendBonusAdded;

		// With num_friends 5 and 2 friends added, the text asks for 3 more.
		return TextManager.GetFormattedText("TXT_bonus_friend_more", friends - friendsInvited);
	}
}
