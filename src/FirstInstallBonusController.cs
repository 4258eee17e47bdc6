/*
 * Shows the single first-install bonus item using RewardManager's install bonus and pending
 * reward, and sends InstallBonusClosed to receiver once its redeem animation ends.
 */
using UnityEngine;

public class FirstInstallBonusController : MonoBehaviour 
{
	public GameObject receiver = null;
	public GameObject itemRedeem = null;

	void OnRedeemCompleted(UserReward reward)
	{
		StartCoroutine("ApplyReward", reward);
	}

	void RefreshContents()
	{		
		itemRedeem.GetComponent<FirstInstallBonusItem>().RefreshData(Singleton<RewardManager>.Instance.FriendInstallBonus, Singleton<RewardManager>.Instance.FbReward);
	}

	void BonusRedeemAnimCompleted(GameObject bonusItem)
	{
		receiver.SendMessage("InstallBonusClosed");
	}
}
