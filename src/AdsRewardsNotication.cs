/*
 * Each frame, shows the gems notification while the ads rewards hold gems and hides it once their
 * gem count is zero.
 */
using UnityEngine;

public class AdsRewardsNotication : MonoBehaviour
{
	public GameObject gemsNotif;

	void Update () {
		if (gemsNotif.activeSelf==false && Singleton<RewardManager>.Instance.AdsRewards.gems>0)
		{
			gemsNotif.SetActive(true);
		}
		else if (gemsNotif.activeSelf==true && Singleton<RewardManager>.Instance.AdsRewards.gems==0)
		{
			gemsNotif.SetActive(false);
		}
    }
}
