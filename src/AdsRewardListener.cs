/*
 * Shows the ads reward popup when a rewards-available event arrives while RewardManager reports a
 * pending ads reward; the listener stays registered from Start until OnDestroy.
 */
using UnityEngine;

public class AdsRewardListener : MonoBehaviour, EventPublisher.Listener
{
	public GameObject adsRewardPopup; 

	// Use this for initialization
	void Start () 
	{
		EventPublisher.Register(this, GameEvent.REWARDS_AVAILABLE);
	}

	void OnDestroy()
	{	
		EventPublisher.Unregister(this);
	}
	
	public void OnPublisherEvent(GameEvent eventID, params object[] args)
	{
		if(Singleton<RewardManager>.Instance.HasAdsRewardPending)
		{
			ShowAdRewardPopup();
		}
	}

	public void ShowAdRewardPopup()
	{		
		UIManager.ShowPopup(adsRewardPopup, false);
	}
}
