/*
 * Friend-invite bonus window. It adds one item per friend chain entry after the first, attaches
 * each pending friend reward to its item, and centers the list on the first pending reward, or
 * otherwise on the next level to reach. Input is blocked from RefreshContents until OnClosing,
 * which also stops every item's animation. The close and invite buttons send their messages to
 * receiver.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendBonusController : MonoBehaviour 
{
	public GameObject receiver = null;
	public BasicList scrollList = null;
	public GameObject btnClose = null; 
	public GameObject btnInvite = null;

	void Start()
	{
		UIEventListener.Get(btnClose).onClick = OnClose;
		UIEventListener.Get(btnInvite).onClick = OnInvite;
	}

	void RefreshContents()
	{
		FillFriendsBonus();

		// Block input while this window is active
		UIManager.Instance.InputControl.Push();

		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BONUS", "FriendsBonusView");
	}

	void OnClosing()
	{
		StopAnimations();

		// Stop blocking input now 
		UIManager.Instance.InputControl.Pop();
	}

	void OnInvite(GameObject go)
	{
		receiver.SendMessage("GoToFriends");
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BONUS", "FriendsBonusInvite");
	}

	void OnClose(GameObject btn)
	{
		receiver.SendMessage("FriendBonusClosed");
	}

	int GetFriendRewardIndex(int level)
	{
		return level - 1;
	}

	void StopAnimations()
	{
		foreach (GameObject item in scrollList)
		{
			item.GetComponent<BonusItem>().StopAnimation();
		}
	}

	void FillFriendsBonus()
	{
		// friendBonusLevel + 1 is the level being worked toward; items whose chain position is
		// below it show as achieved.
		int currentLevel = Singleton<RewardManager>.Instance.BonusData.friendBonusLevel + 1;
		List<UserReward> friendRewards = Singleton<RewardManager>.Instance.FriendRewards;

		// The loop starts at 1, so chain entry i lands at list index i - 1, which is the mapping
		// GetFriendRewardIndex applies; a reward at chainLevel 3 goes on list item 2.
		for (int i = 1; i < Singleton<RewardManager>.Instance.FriendChain.Count; i++)
		{
			GameObject item = scrollList.Add();
			item.GetComponent<FriendBonusItem>().RefreshData(Singleton<RewardManager>.Instance.FriendChain[i], i, currentLevel, null);
		}

		foreach (UserReward reward in friendRewards)
		{
			// Setting reward also marks the item achieved, so Start later shows it as redeemable.
			scrollList.GetItem(GetFriendRewardIndex(reward.chainLevel)).GetComponent<BonusItem>().reward = reward;
		}

		scrollList.ResetPosition(false);

		if (friendRewards.Count > 0)
		{
			scrollList.CenterTo(GetFriendRewardIndex(friendRewards[0].chainLevel));
		}
		else
		{
			// With friendBonusLevel 2, currentLevel is 3 and the list centers on item 2, the first
			// entry not yet reached.
			scrollList.CenterTo(GetFriendRewardIndex(currentLevel));
		}

	}


}
