/*
 * Popup that lets the player redeem a pending ads reward. RefreshContents blocks other input,
 * shows the reward's gem amount and re-enables the button. The redeem button posts to the rewards
 * endpoint. The reply handler credits the returned coins and gems, marks the reward consumed, and
 * records stats and analytics. It then closes the popup a second later.
 */
using UnityEngine;

public class AdsRewardPopup : MonoBehaviour 
{
	public UILabel txtBucks;
	public UIImageButtonEx buttonRedeem;

	private GenericReward reward;

	// Use this for initialization
	void Start () 
	{	
		buttonRedeem.gameObject.AddComponent<UIEventListener>().onClick = OnRedeem;
	}
	
	void RefreshContents()
	{
		// Pushed here and popped in OnClosing, so the two calls must stay paired.
		UIManager.Instance.InputControl.Push();
	
		reward = Singleton<RewardManager>.Instance.AdsRewards;
		UITools.SetLabelValue(txtBucks, reward.gems);

		buttonRedeem.isEnabled = true;
	}
	
	private void OnClosing()
	{
		UIManager.Instance.InputControl.Pop();	
	}
	
	// Event handler for the redeem button
	private void OnRedeem(GameObject go)
	{
		// The disabled button doubles as a guard, so repeated taps send only one request.
		if (!buttonRedeem.isEnabled)
			return;
		buttonRedeem.isEnabled = false;

		ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/rewards/me/ads");
		cmd.Send();


		cmd.OnComplete += this.OnAdsRewardConsumed;
	}

    private void OnAdsRewardConsumed(AsyncCommand obj)
    {
        VirtualCurrency.Credits credits = VirtualCurrency.Zero;
        credits.ParseFromJSON(obj.Result);

        Singleton<RewardManager>.Instance.ConsumeAdsReward();

        GameActivities.BoughtCurrency(credits.coins, credits.gems, "FreeBucks");
        GameActivities.PlayGainAnimation(credits.coins, credits.gems, transform.FindChild("popup"));
		Singleton<PlayerData>.Instance.Stats.IncrementAdsCredits();
        Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", new object[] { "TapJoy", "FreeBucks" });

        buttonRedeem.isEnabled = false;
        Invoke("BonusAnimPlayed", 1);
    }

    private void BonusAnimPlayed()
    {
        UIManager.ClosePopup(false);
    }
}
