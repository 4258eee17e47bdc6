/*
 * Keeps the player's tournament in step with the server and drives it through its stages. Status
 * and join parse a tournament object, rankings refresh participants at most every 20 seconds,
 * complete fetches the final group, and redeem applies rewards and clears the tournament. These
 * responses replace or update activeTournament, which most other members read. A timer started
 * when a running tournament is parsed marks it completed at its end date and notifies
 * tournamentOver. Callbacks are deferred through GameManager.ExecuteLate, and reminder
 * notifications are scheduled around the end date.
 */
using System;
using BC_Json;
using UnityEngine;
using TapjoyUnity;

public class TournamentManager : Singleton<TournamentManager>
{
	private const float DELTA_TIME_AFTER_COMPLETED_TOURNAMENT = 0;

	/// <summary>
	/// Values of the condition field in the redeem response.
	/// </summary>
	private const int TOURNAMENT_PROMOTED = 0;
	private const int TOURNAMENT_DROPPED = 1;
	private const int TOURNAMENT_SAME = 2;

	private const float RANKING_FETCH_RATE = 20.0f; //(in seconds)


	public TournamentCategory[] categories;
	
	public UserTournament activeTournament;
	public GameObject tournamentRewardPrefab;

	private ManagedTimer tournamentTimer;
	/// <summary>
	/// Realtime after which Rankings fetches again. 0 means nothing has been fetched, so the first
	/// call always goes to the server.
	/// </summary>
	private float rankingNextUpdate;
	private bool enableNotification;

	// Handlers 
	public HandlerChain tournamentOver;
	public HandlerChain tournamentRedempt;

	public TournamentManager()
	{
		activeTournament = null;
		tournamentTimer = null;
		
		tournamentOver = new HandlerChain();
		tournamentRedempt = new HandlerChain();
		enableNotification = true;

		rankingNextUpdate = 0.0f;
	}

	/// <summary>
	/// Returns the manager to its constructed state and removes every handler from both chains.
	/// </summary>
	public void Reset()
	{
		tournamentTimer = null;

		activeTournament = null;
		tournamentTimer = null;

		tournamentOver.Clear();
		tournamentRedempt.Clear();

		enableNotification = true;
		
		rankingNextUpdate = 0f;
	}

	public void Initialize()
	{
		categories = Singleton<GameDatabase>.Instance.TournamentCategories.ToArray();
	}

	public bool HasActiveTournament()
	{
		if (activeTournament == null)
		{
			return false;
		}
		
		return !activeTournament.isDone;
	}

	/// <summary>
	/// Seconds left on the tournament timer, or -1 when no timer exists.
	/// </summary>
	public int TimeLeft()
	{
		if (tournamentTimer != null)
		{
			return tournamentTimer.RemainingSeconds;
		}
		
		return -1;
	}

	/// <summary>
	/// Tier id from the active tournament, else the player's saved tier, else the first configured
	/// category.
	/// </summary>
	public string currentTier
	{
		get
		{
			string id;
			
			if (activeTournament != null)
			{
				id = activeTournament.tier;
			}
			else
			{
				id = Singleton<PlayerData>.Instance.CurrentTier;
			}
			
			if (id == null)
			{
				id = Singleton<GameDatabase>.Instance.TournamentCategories[0].id;
			}
			return id;
		}
	}
	
	public bool NotificationEnabled
	{
		get
		{
			return enableNotification;
		}
		
		set
		{
			enableNotification = value;
		}
	}

	public bool IsTournamentOver()
	{
		return activeTournament != null && activeTournament.isCompleted;
	}

	/// <summary>
	/// Neighbour categories by index, null past either end. Example with 3 categories:
	/// GetPrevTier(0) and GetNextTier(2) are null, and GetNextTier(1) is categories[2]. Initialize
	/// must have filled categories.
	/// </summary>
	public TournamentCategory GetPrevTier(int index)
	{
		if (index < 1)
		{
			return null;
		}
		return categories[index- 1];
	}

	public TournamentCategory GetNextTier(int index)
	{
		if (index >= (categories.Length - 1))
		{
			return null;
		}
		return categories[index + 1];
	}

	/// <summary>
	/// Searches by id and returns null when no category matches.
	/// </summary>
	public TournamentCategory FindTier(string id)
	{
		return Array.Find(categories, obj => obj.id == id);
	}

	public void OnChallengeCompleted(Challenge challenge)
	{
		// If tournament is active, update user "fake" ranking.
		if (activeTournament != null && activeTournament.isRunning)
		{
			activeTournament.UpdateLocalUser();
			activeTournament.Sort();
		}
	}

	public void ShowTournamentReward()
	{
		UIManager.ShowPopup(tournamentRewardPrefab, true, null);
	}

	//----------------------------------
	// SERVER COMMANDS
	//----------------------------------

	public void Status(Action onActionCompleted)
	{
		ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/tournament/status");
		cmd.OnComplete += (obj) =>
		{
			ParseTournamentFromJSON(obj.GetJsonObject());
			InvokeCallback(onActionCompleted);
		};

		cmd.Send();
	}

	/// <summary>
	/// Posts only when no tournament is held. On response it parses the tournament, schedules
	/// reminders, reports analytics, starts the ranking cooldown and saves the tier. Analytics runs
	/// before CurrentTier is updated because ReportJoinAnalytics compares against the saved tier.
	/// </summary>
	public void Join(Action onActionCompleted)
	{
		if (activeTournament == null)
		{
			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/tournament/join");
			cmd.OnComplete += (obj) =>
			{
				ParseTournamentFromJSON(obj.GetJsonObject());
				ScheduleNotifications();
				InvokeCallback(onActionCompleted);

				ReportJoinAnalytics();

				UpdateLastUpdateTime();

				Singleton<PlayerData>.Instance.CurrentTier = activeTournament.tier;
			};
			cmd.Send();
		}
		else
		{
			InvokeCallback(onActionCompleted);
		}
	}

	/// <summary>
	/// Starts a progression event when the join carries a condition other than none or unlock
	/// category, or, with no condition, when the tier differs from the saved one.
	/// </summary>
	private void ReportJoinAnalytics()
	{
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "TOURNAMENT", "View", activeTournament.tier);

		if (activeTournament.condition != UserTournament.Condition.NONE)
		{
			if (activeTournament.condition != UserTournament.Condition.UNLOCK_CATEGORY)
			{
				Analytics.Progression_Start(activeTournament.category.id, Singleton<PlayerData>.Instance.Scores.GetGlobalScore());
			}
		}
		else if (activeTournament.tier != Singleton<PlayerData>.Instance.CurrentTier)
		{
			Analytics.Progression_Start(activeTournament.category.id, Singleton<PlayerData>.Instance.Scores.GetGlobalScore());
		}

		Tapjoy.TrackEvent(activeTournament.category.id, 0);
		Tapjoy.SetUserCohortVariable(2, activeTournament.category.id);
	}

	/// <summary>
	/// Defers the callback to ExecuteLate and skips a null one.
	/// </summary>
	private static void InvokeCallback(Action onActionCompleted)
	{
		if (onActionCompleted != null)
		{
			GameManager.Instance.ExecuteLate(onActionCompleted);
		}
	}

	public void Rankings(Action onActionCompleted)
	{
		// Fetches if nothing was fetched yet or the cooldown has passed. Otherwise the callback
		// runs with the participants already held.
		if (rankingNextUpdate == 0f || Time.realtimeSinceStartup >= rankingNextUpdate) 
		{
			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/tournament/ranking");
			cmd.OnComplete += (obj) =>
			{
				activeTournament.UpdateParticipants(obj.GetJsonList());
				UpdateLastUpdateTime();
				InvokeCallback(onActionCompleted);
			};
			cmd.Send();
		} 
		else 
		{
			InvokeCallback(onActionCompleted);
		}
	}

	/// <summary>
	/// Posts redeem unless the tournament is done. On response it updates trophies and credits the
	/// awarded coins and gems. On a drop it resets the tournament stats of owned boxers and boxers
	/// on sale. A promotion or a finish in group 0 counts as completed progression.
	/// activeTournament is cleared before the callback and tournamentRedempt run.
	/// </summary>
	public void Redeem(Action onActionCompleted)
	{
		if (Singleton<TournamentManager>.Instance.activeTournament.isDone == false)
		{
			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/tournament/redeem");
			cmd.OnComplete += (obj) =>
			{
				JsonObject jsonResult = obj.GetJsonObject();
				int coins = jsonResult.ParseInt("awardedCoins");
				int gems = jsonResult.ParseInt("awardedGems");
				int condition = jsonResult.ParseInt("condition");
				Singleton<PlayerData>.Instance.UpdateTrophies(jsonResult.GetObject("trophies"));

				// Read here because activeTournament is cleared further down.
				int groupIndex = activeTournament.getGroupIndex();

				GameActivities.ApplyCreditsGains(coins, gems, "Tournament", activeTournament.category.id);
				Analytics.SendDesignEvent(Analytics.EventArea.GP, "TOURNAMENT", "Redeem", activeTournament.category.id, activeTournament.groups[groupIndex].id);

				if (condition == TOURNAMENT_DROPPED)
				{
					foreach (Character boxer in Singleton<CharacterManager>.Instance.Characters)
					{
						boxer.ResetTournamentStats();
					}

					foreach (CharacterOnSale sale in Singleton<CharacterManager>.Instance.Sales)
					{
						sale.character.ResetTournamentStats();
					}

					Analytics.Progression_Fail(activeTournament.category.id, activeTournament.userData.points);
				}
				else if (condition == TOURNAMENT_PROMOTED || groupIndex == 0)
				{
					Analytics.Progression_Complete(activeTournament.category.id, activeTournament.userData.points);
				}

				activeTournament = null;

				InvokeCallback(onActionCompleted);
				
				tournamentRedempt.Notify();
			};
			cmd.Send();
		}
		else
		{
			InvokeCallback(onActionCompleted);
		}
	}

	public void Complete(Action onActionCompleted)
	{
		// Skips the request once results exist. An empty response leaves finalGroup unchanged but
		// still runs the callback.
		if (activeTournament.hasResults == false)
		{
			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/tournament/complete");
			cmd.OnComplete += (obj) =>
			{
				var jsonObj = obj.GetJsonObject();
				if (jsonObj != null && jsonObj.Count != 0)
				{
					activeTournament.finalGroup = jsonObj.ParseInt("finalGroup");
					activeTournament.UpdateParticipants(jsonObj.GetList("participants"));

					Analytics.SendDesignEvent(Analytics.EventArea.GP, "TOURNAMENT", "Finish", activeTournament.category.id, activeTournament.getGroup());
				}
				InvokeCallback(onActionCompleted);
			};
			cmd.Send();
		}
		else
		{
			InvokeCallback(onActionCompleted);
		}
	}

	public bool HasFinalResults()
	{
		return activeTournament != null && activeTournament.finalGroup != -1;
	}

	/// <summary>
	/// Returns the group at finalGroup, or logs an error and returns null when there is no
	/// tournament or no result (-1).
	/// </summary>
	public TournamentGroup GetFinalPlacement()
	{
		if (activeTournament == null)
		{
			DbgUtil.Error("Active tournament is null");
			return null;
		}

		if (activeTournament.finalGroup == -1)
		{
			DbgUtil.Error("Active tournament final results not set");
			return null;
		}

		return activeTournament.groups[activeTournament.finalGroup];
	}
	
	/// <summary>
	/// Runs only with notification permission. Earlier reminders are cancelled first so that repeat
	/// calls leave one set. Reminders fire tournamentPushFirst and tournamentPushSecond minutes
	/// before the end, and one minute after it.
	/// </summary>
	public void ScheduleNotifications()
	{
		if (AppNotifications.HasAskedPermission())
		{
			ResetLocalPush();
			GameConfiguration config = Singleton<GameDatabase>.Instance.Configuration;
			AppNotifications.ScheduleLocal("TNM_Remainder1", TextManager.GetText("TXT_local_notif_tournament_title_1"), TextManager.GetText("TXT_local_notif_tournament_body_1"), activeTournament.endDate.AddMinutes(-config.tournamentPushFirst));
			AppNotifications.ScheduleLocal("TNM_Remainder2", TextManager.GetText("TXT_local_notif_tournament_title_2"), TextManager.GetText("TXT_local_notif_tournament_body_2"), activeTournament.endDate.AddMinutes(-config.tournamentPushSecond));
			AppNotifications.ScheduleLocal("TNM_Remainder3", TextManager.GetText("TXT_local_notif_tournament_title_2"), TextManager.GetText("TXT_local_notif_tournament_body_3"), activeTournament.endDate.AddMinutes(1));
		}
	}

	private void ParseTournamentFromJSON(JsonObject jsonData)
	{
		// A null body leaves the previous tournament in place.
		if (jsonData == null)
		{
			return;
		}

		activeTournament = new UserTournament();
		activeTournament.tier = jsonData.ParseString("tier");
		
		activeTournament.endDate = jsonData.ParseTime("startDate");
		activeTournament.endDate = jsonData.ParseTime("endDate");
		activeTournament.groups = jsonData.ParseArrayFromJSON<TournamentGroup>("groups");
		activeTournament.finalGroup = jsonData.ParseInt("finalGroup", 0);
		activeTournament.setStatus(jsonData.ParseInt("bits", 0));

		if (jsonData.ContainsKey("condition"))
		{
			activeTournament.condition = (UserTournament.Condition) jsonData.ParseInt("condition", 0);
		}

		// The tier must match a configured category id, because category.index is read on the next
		// lines.
		activeTournament.category = this.FindTier(activeTournament.tier);
		activeTournament.nextCategory = this.GetNextTier(activeTournament.category.index);
		activeTournament.prevCategory = this.GetPrevTier(activeTournament.category.index);
		activeTournament.UpdateParticipants(jsonData.GetList("participants"));

		// Start a timer when tournament is open
		if (tournamentTimer == null && activeTournament.isRunning)
		{
			tournamentTimer = Singleton<TimerManager>.Instance.AddTimer("TournamentTimer", activeTournament.endDate);
			tournamentTimer.onCompleted = OnTournamentExpired;
		}

		// A completed tournament needs no reminders.
		if (activeTournament.isCompleted)
		{
			ResetLocalPush();
		}
	}

	private void UpdateLastUpdateTime()
	{
		// Example: at realtime 100 s the next fetch is allowed from 120 s.
		rankingNextUpdate = Time.realtimeSinceStartup + RANKING_FETCH_RATE;
	}

	/// <summary>
	/// Marks the tournament completed and clears the timer so a later parse can start a new one,
	/// then notifies tournamentOver.
	/// </summary>
	private void OnTournamentExpired(ManagedTimer timer)
	{
		if (activeTournament != null)
		{
			activeTournament.setStatus(UserTournament.Status.COMPLETED);
		}

		tournamentTimer = null;
		tournamentOver.Notify();
	}

	private void ResetLocalPush()
	{
		AppNotifications.CancelLocal("TNM_Remainder1");
		AppNotifications.CancelLocal("TNM_Remainder2");
		AppNotifications.CancelLocal("TNM_Remainder3");
	}
}
