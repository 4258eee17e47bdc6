/*
 * Shows the end-of-challenge screen: a win or lose banner, the reward, one row per fought match
 * and belt progress. RefreshContents must run first, because it sets currentChallenge. The redeem
 * button calls ChallengeManager.CompleteChallenge. Its OnChallengeCompleted event, subscribed in
 * Start and removed in OnDestroy, plays the gain animation on a win. OnBack then sends
 * OnChallengeCompleted upward and clears the challenge.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ChallengeResultsController : MonoBehaviour
{
	public GameObject matches;

	public GameObject youWin;

	public GameObject youLose;

	public GameObject pageCity;

	public GameObject btnRedeem;

	public BeltProgress beltProgress;

	private Challenge currentChallenge;

	private void Start()
	{
		this.btnRedeem.AddComponent<UIEventListener>().onClick = new UIEventListener.VoidDelegate(this.CompleteChallenge);
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step16_Reward);
		}
		Singleton<ChallengeManager>.Instance.OnChallengeCompleted += new Action<Challenge>(this.HandleOnChallengeCompleted);
	}

	private void OnDestroy()
	{
		Singleton<ChallengeManager>.Instance.OnChallengeCompleted -= new Action<Challenge>(this.HandleOnChallengeCompleted);
	}

	private void HandleOnChallengeCompleted(Challenge obj)
	{
		if (Singleton<PlayerData>.Instance.Tutorial.secondTutorial.IsRunning)
		{
			Singleton<PlayerData>.Instance.Tutorial.CombatTutorialCompleted = true;
		}
		// On a win, OnBack runs through Invoke one second later so the gain animation can play; on
		// a loss it runs at once.
		if (this.currentChallenge.is_won)
		{
			GameActivities.PlayGainAnimation(this.currentChallenge.Reward.coins, this.currentChallenge.Reward.gems, base.transform);
			base.Invoke("OnBack", 1f);
		}
		else
		{
			this.OnBack();
		}
		// Turning off the collider blocks repeat taps after completion; RefreshContents turns it
		// back on.
		this.btnRedeem.GetComponent<Collider>().enabled = false;
	}

	private void CompleteChallenge(GameObject go)
	{
		Singleton<ChallengeManager>.Instance.CompleteChallenge(this.currentChallenge);
	}

	private void OnBack()
	{
		base.SendMessageUpwards("OnChallengeCompleted", this.currentChallenge, SendMessageOptions.RequireReceiver);
		this.currentChallenge = null;
	}

	private void RefreshContents()
	{
		this.currentChallenge = Singleton<ChallengeManager>.Instance.GetRunningChallenge(CharacterManager.CurrentCharacter());
		base.GetComponent<ChallengePageTitle>().SetTitle(this.currentChallenge);
		this.btnRedeem.GetComponent<Collider>().enabled = true;
		ChallengePrize reward = this.currentChallenge.Reward;
		// The reward layout is used only when the challenge is won and pays at least one coin or
		// gem. Every other case hides the currency icons and labels.
		if (this.currentChallenge.is_won && (reward.coins > 0 || reward.gems > 0))
		{
			UITools.FillCreditsGain(base.gameObject, reward.coins, reward.gems);
			UITools.SetLocalizedText(this.btnRedeem, "TXT_redeem", TextAlignment.Left);
			this.btnRedeem.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(1);
			this.youLose.SetActive(false);
			this.youWin.SetActive(true);
			UITools.SetLocalizedText(this.youWin, "TXT_win", TextAlignment.Left);
		}
		else
		{
			this.btnRedeem.GetComponent<UIImageButtonSkinned>().SetCurrentSkin(0);
			this.youWin.SetActive(false);
			this.youLose.SetActive(true);
			UITools.SetLocalizedText(this.btnRedeem, "TXT_proceed", TextAlignment.Left);
			base.transform.FindChild("img_ico_coins").gameObject.SetActive(false);
			base.transform.FindChild("img_ico_dollars").gameObject.SetActive(false);
			base.transform.FindChild("txt_coins").gameObject.SetActive(false);
			base.transform.FindChild("txt_dollars").gameObject.SetActive(false);
			// A lost multi-match challenge shows the elimination text instead of the plain loss
			// text.
			if (this.currentChallenge.is_lost && this.currentChallenge.MultiMatch)
			{
				UITools.SetLocalizedText(this.youLose, "TXT_eliminated", TextAlignment.Left);
			}
			else
			{
				UITools.SetLocalizedText(this.youLose, "TXT_lose", TextAlignment.Left);
			}
		}
		Character player = this.currentChallenge.Player;
		// Fills one row per match result, so matches needs at least NumResults children.
		for (int i = 0; i < this.currentChallenge.NumResults; i++)
		{
			Transform child = this.matches.transform.GetChild(i);
			Character match = this.currentChallenge.GetMatch(i);
			bool playerWon = this.currentChallenge.GetMatchResults(i).winner == 0;
			UITools.SetCharacterName2Row(child, "player/txt_boxerName", player.Name, player.Alias);
			UITools.SetCharacterName2Row(child, "opp/txt_boxerName", match.Name, match.Alias);
			child.FindChild("player/img_sticker_winner_player").gameObject.SetActive(playerWon);
			child.FindChild("player/txt_winner").gameObject.SetActive(playerWon);
			child.FindChild("opp/img_sticker_winner_opp").gameObject.SetActive(!playerWon);
			child.FindChild("opp/txt_winner").gameObject.SetActive(!playerWon);
			child.FindChild("player/img_ico_boxerhead").GetComponentInChildren<BoxerSnapTexture>().SetBoxer(player.customization);
			child.FindChild("opp/img_ico_boxerhead").GetComponentInChildren<BoxerSnapTexture>().SetBoxer(match.customization);
			UITools.SetLocalizedFormattedText(child, "txt_matchName", "TXT_match_num", new object[]
			{
				i + 1
			});
		}
		// Hides the extra rows, walking down from the last child to index NumResults.
		for (int j = this.matches.transform.childCount - 1; j >= this.currentChallenge.NumResults; j--)
		{
			this.matches.transform.GetChild(j).gameObject.SetActive(false);
		}
		// The belt bar gets the current tournament wins and that count minus this challenge's
		// NumVictories; for example, 7 wins and 2 victories pass 7 and 5. With no next belt, the
		// bar is hidden.
		if (this.currentChallenge.Player.career.belts.NextBelt() != null)
		{
			this.beltProgress.SetProgressStatus(this.currentChallenge.Player.Weight, this.currentChallenge.Player.career.belts.NextBelt(), this.currentChallenge.Player.career.stats.tournamentWins, this.currentChallenge.Player.career.stats.tournamentWins - this.currentChallenge.NumVictories);
		}
		else
		{
			this.beltProgress.gameObject.SetActive(false);
		}
	}
}
