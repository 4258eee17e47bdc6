/*
 * Starts challenge and betting matches by building a SimulationConfig, kept in config for the
 * deferred paths. During the main tutorial a challenge match loads at once. Otherwise the ad tag
 * is signalled, and if an ad can show, a sponsored splash plays before the ad and OnAdsClosed
 * queues the load. If no ad can show, a LoadMatchCommand is queued directly. Betting matches
 * always queue a LoadMatchCommand.
 */
using System;
using System.Collections;
using UnityEngine;

public class MatchLoader : MonoBehaviour
{
	public GameObject sponsoredSplash;

	private SimulationConfig config;

	public void StartChallengeMatch(Challenge challenge)
	{
		Singleton<TournamentManager>.Instance.NotificationEnabled = false;
		this.config = new SimulationConfig();
		this.config.currentChallenge = challenge;
		this.config.mode = SimulationConfig.SimulationMode.ChallengeMode;
		// Both tutorial flags stay on until the combat tutorial is marked completed.
		this.config.tutorialMode = !Singleton<PlayerData>.Instance.Tutorial.CombatTutorialCompleted;
		this.config.showCombatTutor = !Singleton<PlayerData>.Instance.Tutorial.CombatTutorialCompleted;
		if (SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			GameManager.Instance.LoadSimulation(this.config);
		}
		else
		{
			AdsManager.SignalEvent("71a3fc37");
			AdsManager.PrefetchNextMatchIfNeeded();
			if (AdsManager.CanShowTag("71a3fc37"))
			{
				base.StartCoroutine(this.StartSponsoredMatch());
			}
			else
			{
				GameEventsTrigger.AddEvent(new GameManager.LoadMatchCommand(this.config));
			}
		}
	}

	public void StartBettingMatch(Challenge challenge)
	{
		Singleton<TournamentManager>.Instance.NotificationEnabled = false;
		this.config = new SimulationConfig();
		this.config.currentChallenge = challenge;
		this.config.mode = SimulationConfig.SimulationMode.BettingMode;
		// Tutorial mode is on for betting only while the totalBetting stat is zero.
		this.config.tutorialMode = (Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalBetting] == 0);
		this.config.showCombatTutor = false;
		GameEventsTrigger.AddEvent(new GameManager.LoadMatchCommand(this.config));
	}

	private IEnumerator StartSponsoredMatch()
	{
		this.sponsoredSplash.SetActive(true);
		UITools.SetLocalizedText(this.sponsoredSplash, "TXT_match_sponsored", TextAlignment.Left);
		JukeBox.Get().FadeOutMusic(true);
		yield return new WaitForSeconds(2f);
		// The close handler is attached before the ad is shown. If ShowTag returns false,
		// OnAdsClosed runs directly, which also detaches it.
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed += new Action(this.OnAdsClosed);
		if (!AdsManager.ShowTag("71a3fc37", null))
		{
			this.OnAdsClosed();
		}
		yield break;
	}

	private void OnAdsClosed()
	{
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= new Action(this.OnAdsClosed);
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", new object[]
		{
			"Vungle",
			"PreFight"
		});
		// When the ad failed, the alert receives ProceedToGame by name as its callback; otherwise
		// the match is queued at once.
		if (AdsManager.IsFailed())
		{
			UIManager.ShowLocalizedAlert("TXT_ads_not_shown", this, "ProceedToGame");
		}
		else
		{
			this.ProceedToGame(null);
		}
	}

	private void ProceedToGame(GameObject dlg)
	{
		GameEventsTrigger.AddEvent(new GameManager.LoadMatchCommand(this.config));
	}
}
