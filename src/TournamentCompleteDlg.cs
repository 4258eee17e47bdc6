/*
 * Shows the end-of-tournament popup and polls from Update through the refreshContents flag. Until
 * final results exist, it shows a waiting state and asks the manager to complete the tournament;
 * that callback raises the flag again. Once results exist, it fills the title, footer, position
 * and rewards from the final placement. A click redeems once, plays the gain animation when there
 * is a reward, and then closes the popup.
 */
using UnityEngine;

public class TournamentCompleteDlg : MonoBehaviour {
	public UILabel titleText;
	public UILabel footerText;
	public UILabel rewardText;
	public UILabel positionText;
	public GameObject rewards;

	bool closing;
	bool hasRewards;
	bool refreshContents; 

	TournamentGroup placement;

	void Start () {
		refreshContents = true;
	}
	
	void RefreshContents() {
		refreshContents = true;
		closing = false;
	}

	void UpdateStatus() {
		if (Singleton<TournamentManager>.Instance.HasFinalResults()) {
			UITools.SetActive(transform, "info", true);
			UITools.SetActive(transform, "waiting", false);
			FillReward();
		} else {
			UITools.SetActive(transform, "info", false);
			UITools.SetActive(transform, "waiting", true);
			// The callback re-arms the flag so a later Update checks again. The flag is cleared
			// just below, so each check asks for completion once.
			Singleton<TournamentManager>.Instance.Complete(() => refreshContents = true);
		}
		refreshContents = false;
	} 

	void FillReward ()
	{
		placement = Singleton<TournamentManager>.Instance.GetFinalPlacement();
		string titleId = string.Format ("{0}_HEADER", placement.id);
		string footerId = string.Format ("{0}_FOOTER", placement.id);
		string rewardId = string.Format ("{0}_REWARD", placement.id);
		UITools.SetLocalizedText (titleText, titleId);
		UITools.SetLocalizedText (footerText, footerId);
		UITools.SetLabelValue(positionText, Singleton<TournamentManager>.Instance.activeTournament.getPosition());

		// With no coins and no gems, the reward block is hidden and redeeming closes at once
		// without the animation.
		if (placement.reward.coins > 0 || placement.reward.gems > 0) {
			UITools.FillCreditsGain (rewards, placement.reward.coins, placement.reward.gems);
			hasRewards = true;
		} else {
			rewards.SetActive(false);
			hasRewards = false;
		}
		UITools.SetLocalizedText (rewardText, rewardId);
	}

	void OnClick()
	{	
		// closing blocks repeated clicks, and a null placement means the results have not been
		// shown yet.
		if (!closing && placement != null) {
			closing = true;
			Singleton<TournamentManager>.Instance.Redeem(OnTournamentRedeemCompleted);
		}
	}
	
	void OnTournamentRedeemCompleted()
	{
		if (hasRewards) {
			PlayAnimation();
		} else {
			CloseAfterAnim();		
		}
	}
	
	void PlayAnimation()
	{
		GameActivities.PlayGainAnimation(placement.reward.coins, placement.reward.gems, rewards.transform);
		// Closes one second after the gain animation starts.
		Invoke("CloseAfterAnim", 1);
	}

	void CloseAfterAnim()
	{	
		UIManager.ClosePopup(false);
	}

	void Update () {
		if (refreshContents) {
			UpdateStatus();
		}
	}
}
