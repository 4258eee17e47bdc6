/*
 * Daily bonus window. RefreshContents adds one list item per entry of RewardManager's daily chain
 * and blocks input until OnClosing pops it again. When the redeem animation on the current day's
 * item ends, receiver is told the window is closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyBonusController : MonoBehaviour 
{
	public GameObject receiver = null;
	public BasicList scrollList = null;

	void RefreshContents()
	{
		FillDayBonus();

		// Block input while this window is active
		UIManager.Instance.InputControl.Push();

		Analytics.SendDesignEvent(Analytics.EventArea.GP, "BONUS", "DailyBonusView");
	}

	void OnClosing()
	{
		// Stop blocking input now 
		UIManager.Instance.InputControl.Pop();
	}

	void FillDayBonus()
	{
		List<RewardManager.Bonus> bonusChain = Singleton<RewardManager>.Instance.DailyChain;
		UserReward dayReward = Singleton<RewardManager>.Instance.DailyReward;

		for (int i = 0; i < bonusChain.Count; i++)
		{
			GameObject item = scrollList.Add(); // n_daily_item

			// Only the entry at the user's current chain level gets the pending reward, which
			// makes it the single redeemable item; entries before it show as achieved.
			if (i == dayReward.chainLevel)
				item.GetComponent<DailyBonusItem>().RefreshData(bonusChain[i], i, dayReward.chainLevel, dayReward);
			else
				item.GetComponent<DailyBonusItem>().RefreshData(bonusChain[i], i, dayReward.chainLevel, null);
		}

		scrollList.CenterTo(dayReward.chainLevel);
	}

	void BonusRedeemAnimCompleted(GameObject bonusItem)
	{
		// receiver must be assigned; this window's GameObject is passed along with the message.
		receiver.SendMessage("DailyBonusClosed", gameObject);
	}
}
