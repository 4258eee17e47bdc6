/*
 * Shows the result of the match just fought in the current challenge: names, portraits, winner
 * markers, a per-round breakdown and the score panel. RefreshContents builds the screen once,
 * guarded by initialized. OnProceed asks ChallengeManager to complete the match. The manager's
 * OnMatchCompleted event, subscribed in Awake and removed in OnDestroy, then reaches
 * HandleMatchCompleted. That handler reports analytics, sends OnBattleCompleted up the hierarchy
 * and clears the stored challenge.
 */
using System;
using UnityEngine;

public class ChallengeMatchResultsController : MonoBehaviour
{
	public GameObject rounds;

	public GameObject txtScore;

	public GameObject txtPlayerName;

	public GameObject txtOpponentName;

	public GameObject playerWin;

	public GameObject opponentWin;

	public GameObject pageMainTitle;

	public GameObject btnProceed;

	public GameObject texOpponent;

	public GameObject texPlayer;

	public GameObject roundDetails;

	public ChallengeMatchScore matchScore;

	private Challenge currentChallenge;

	private bool initialized;

	/// <summary>
	/// Releases both portrait textures when the panel changes.
	/// </summary>
	private void OnChangePanel()
	{
		this.texPlayer.GetComponent<BoxerSnapTexture>().ReleaseTexture();
		this.texOpponent.GetComponent<BoxerSnapTexture>().ReleaseTexture();
	}

	private void Awake()
	{
		this.initialized = false;
		Singleton<ChallengeManager>.Instance.OnMatchCompleted += new Action<Challenge>(this.HandleMatchCompleted);
	}

	private void OnDestroy()
	{
		Singleton<ChallengeManager>.Instance.OnMatchCompleted -= new Action<Challenge>(this.HandleMatchCompleted);
	}

	private void RefreshContents()
	{
		// Only Awake clears initialized, so later calls on the same instance return at once and
		// keep the first content.
		if (this.initialized)
		{
			return;
		}
		this.currentChallenge = Singleton<ChallengeManager>.Instance.CurrentChallenge;
		Character currentOpponent = this.currentChallenge.CurrentOpponent;
		ChallengeMatchResults currentResults = this.currentChallenge.CurrentResults;
		UITools.SetCharacterName2Row(this.txtPlayerName, this.currentChallenge.Player.Name, this.currentChallenge.Player.Alias);
		UITools.SetCharacterName2Row(this.txtOpponentName, currentOpponent.Name, currentOpponent.Alias);
		base.GetComponent<ChallengePageTitle>().SetTitle(this.currentChallenge);
		UITools.SetLocalizedFormattedText(this.pageMainTitle, "TXT_title_match_result", new object[]
		{
			this.currentChallenge.NextMatch + 1
		});
		UITools.SetLocalizedText(this.btnProceed, "TXT_proceed", TextAlignment.Left);
		this.playerWin.SetActive(currentResults.winner == 0);
		this.opponentWin.SetActive(currentResults.winner != 0);
		this.texPlayer.GetComponent<BoxerSnapTexture>().SetBoxer(this.currentChallenge.Player.customization);
		this.texOpponent.GetComponent<BoxerSnapTexture>().SetBoxer(currentOpponent.customization);
		for (int i = 0; i < currentResults.roundResults.Count; i++)
		{
			// Only the first five rounds get a row; extra round results are skipped. In each row,
			// child 2 is the player's label and child 3 is the opponent's.
			if (i < 5)
			{
				Transform child = this.rounds.transform.GetChild(i);
				UITools.SetLocalizedFormattedText(child, "txt_round", "TXT_results_round", new object[]
				{
					i + 1
				});
				ChallengeRoundResults challengeRoundResults = currentResults.roundResults[i];
				int playerLabelIndex = 2;
				int opponentLabelIndex = 3;
				// KO flags are checked before winner. A playerKO round credits the opponent with a
				// KO win, an adversaryKO round credits the player, and the loser's label is
				// hidden.
				if (challengeRoundResults.playerKO)
				{
					UITools.SetLocalizedText(child.GetChild(opponentLabelIndex), "TXT_winner_ko", TextAlignment.Left);
					child.GetChild(playerLabelIndex).gameObject.SetActive(false);
				}
				else if (challengeRoundResults.adversaryKO)
				{
					UITools.SetLocalizedText(child.GetChild(playerLabelIndex), "TXT_winner_ko", TextAlignment.Left);
					child.GetChild(opponentLabelIndex).gameObject.SetActive(false);
				}
				else if (challengeRoundResults.winner == 0)
				{
					UITools.SetLocalizedText(child.GetChild(playerLabelIndex), "TXT_winner", TextAlignment.Left);
					child.GetChild(opponentLabelIndex).gameObject.SetActive(false);
				}
				else
				{
					UITools.SetLocalizedText(child.GetChild(opponentLabelIndex), "TXT_winner", TextAlignment.Left);
					child.GetChild(playerLabelIndex).gameObject.SetActive(false);
				}
			}
		}
		// Rows past the number of round results are hidden.
		for (int j = currentResults.roundResults.Count; j < this.rounds.transform.childCount; j++)
		{
			this.rounds.transform.GetChild(j).gameObject.SetActive(false);
		}
		// The gym power's current value goes to the score panel for its animation and detail line.
		this.matchScore.Setup(currentResults, Singleton<PlayerData>.Instance.gymPower.current);
		// true is passed only when the player won.
		JukeBox.Get().PlayJingle(currentResults.winner == 0);
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			SingletonMonobehavior<Tutorial>.Instance.MainTutorial.DoStep(TutorialPhase.Step15_MatchResult);
		}
		else
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_RESULTS", new object[]
			{
				"View"
			});
		}
		this.initialized = true;
	}

	private void OnProceed(GameObject go)
	{
		Singleton<ChallengeManager>.Instance.CompleteMatch(this.currentChallenge);
	}

	private void OnToggleDetails(GameObject go)
	{
		this.roundDetails.SetActive(!this.roundDetails.activeSelf);
		this.matchScore.ToggleDetails();
	}

	private void HandleMatchCompleted(Challenge challenge)
	{
		if (Singleton<PlayerData>.Instance.Tutorial.Completed)
		{
			this.ReportAnalytics();
		}
		// RequireReceiver makes Unity log an error if no parent handles OnBattleCompleted.
		base.SendMessageUpwards("OnBattleCompleted", challenge, SendMessageOptions.RequireReceiver);
		this.currentChallenge = null;
	}

	/// <summary>
	/// Reads currentChallenge, so it has to run before HandleMatchCompleted sets it to null. The
	/// coin value stays 0 unless this is the last match and the challenge is won. In that case it
	/// is the total from ComputeTotalCoins over the reward's coins and gems. Analytics.MATCHES is
	/// indexed by CurrentMatch.
	/// </summary>
	private void ReportAnalytics()
	{
		int coinsEarned = 0;
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_CAREER", new object[]
		{
			"MatchEnd"
		});
		if (this.currentChallenge.CurrentResults.winner == 0)
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_CAREER_FightWin", new object[]
			{
				Singleton<TournamentManager>.Instance.currentTier,
				this.currentChallenge.Player.Weight,
				this.currentChallenge.Description.stars,
				Analytics.MATCHES[this.currentChallenge.CurrentMatch]
			});
		}
		if (this.currentChallenge.IsLastMatch() && this.currentChallenge.is_won)
		{
			coinsEarned = VirtualCurrency.ComputeTotalCoins(this.currentChallenge.Reward.coins, this.currentChallenge.Reward.gems);
		}
		Analytics.SendDesignEvent(Analytics.EventArea.GP, coinsEarned, "FIGHT_CAREER_Fight", new object[]
		{
			Singleton<TournamentManager>.Instance.currentTier,
			this.currentChallenge.Player.Weight,
			this.currentChallenge.Description.stars,
			Analytics.MATCHES[this.currentChallenge.CurrentMatch]
		});
	}
}
