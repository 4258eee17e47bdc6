/*
 * Tracks mission progress against player statistics and game events. Initialize builds one Mission
 * per database description and an empty running list per mission kind. ParseFromJSON then applies
 * saved completed or redeemed states, checks the rest against current stats, and puts those still
 * unfinished into the running lists. Published game events re-check only the running missions of
 * the matching kind, marking satisfied ones completed and removing them from the list. Redeeming
 * posts to the server and marks the mission redeemed only when the request completes. Initialize
 * must run before ParseFromJSON and ResetState, which both use the dictionaries it builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionManager: Singleton<MissionManager>, EventPublisher.Listener {

	/// <summary>
	/// Keyed by mission description id. It is filled once by Initialize and stays null until then,
	/// which the count methods check for.
	/// </summary>
	Dictionary<string,Mission>		missions = null;
	/// <summary>
	/// Holds only missions still RUNNING after a sync, and event handlers remove entries as they
	/// complete. Every kind present in the database has a list, possibly empty.
	/// </summary>
	Dictionary<MissionDesc.Kind,List<Mission>> runningMissionsByKind = null;

	/// <summary>
	/// Counts REDEEMED missions, from loaded state plus successful redeem requests.
	/// </summary>
	int	missionRedeemedCount = 0;

	/// <summary>
	/// Registers for the events OnPublisherEvent handles as soon as the singleton is constructed,
	/// before Initialize has built the dictionaries.
	/// </summary>
	public MissionManager () {
		EventPublisher.Register(this, new GameEvent[] {
			GameEvent.CHARACTER_BOUGTH, 
			GameEvent.CHARACTER_SOLD,
			GameEvent.CHALLENGE_MATCH_COMPLETED,
			GameEvent.ITEM_BOUGHT,
			GameEvent.TRAINING_CONSUMED,
			GameEvent.MINIGAME_COMPLETED,
			GameEvent.BETTING_WON,
			GameEvent.BELT_ACHIEVED,
		});
	}

	public void Initialize() {

		missions = new Dictionary<string,Mission>( GameDatabase.Instance.Missions.Count );
		runningMissionsByKind = new Dictionary<MissionDesc.Kind, List<Mission>>( GameDatabase.Instance.Missions.Count );

		List<MissionDesc> mdescs = GameDatabase.Instance.Missions;
		for (int i = 0; i < mdescs.Count; ++i) {
			MissionDesc md = mdescs[i];
			// Add throws on a duplicate id, so description ids must be unique.
			missions.Add( md.id, new Mission(md, i) );

			// Creates one list per distinct kind, so later lookups by kind find a list for every
			// kind in the database.
			if (runningMissionsByKind.ContainsKey(md.kind) == false)
				runningMissionsByKind.Add( md.kind, new List<Mission>(5) );
		}

	}

	/// <summary>
	/// Returns every mission to RUNNING and empties the running lists without refilling them;
	/// ParseFromJSON adds running missions back.
	/// </summary>
	public void ResetState () {
		foreach(Mission m in missions.Values)
			m.status = MissionStatus.RUNNING;

		foreach(List<Mission> lst in runningMissionsByKind.Values)
			lst.Clear();


		missionRedeemedCount = 0;
	}

	/// <summary>
	/// Counts missions that are COMPLETED but not yet REDEEMED, and returns 0 before Initialize.
	/// </summary>
	public int GetNumMissionToRedeem()
	{
		int count = 0;
		if (missions != null) {
			foreach(Mission m in missions.Values)
				if (m.status == MissionStatus.COMPLETED) count++;
		}
		return count;
	}

	/// <summary>
	/// Counts every mission not RUNNING, so both COMPLETED and REDEEMED missions are included.
	/// </summary>
	public int GetCompletedMissionCount()
	{
		int count = 0;
		if (missions != null) {
			foreach(Mission m in missions.Values)
				if (m.status != MissionStatus.RUNNING) count++;
		}
		return count;
	}

	public int TotalMissions {
		get { return missions.Count; }
	}


	public int RedeemedMissionCount {
		get { return missionRedeemedCount; }
	}

	public Dictionary<string,Mission> Missions {
		get { return missions; }
	}
	/// <summary>
	/// Expects a map from mission id to a number: 0 marks the mission COMPLETED and any other value
	/// marks it REDEEMED. For example {"a":0,"b":1} leaves a awaiting redemption and counts b as
	/// redeemed. An id that Initialize did not create makes the dictionary indexer throw.
	/// </summary>
	public void ParseFromJSON( object data ) 
	{
		Dictionary<string,object> json = data as Dictionary<string,object>;

		if (json != null) {
			// load completed and redeemed missions
			foreach(KeyValuePair<string,object> c in json) {
				int value = BC_Json.utils.ParseInt(c.Value, 0);

				Mission mission = missions[c.Key];
				mission.status = value == 0 ? MissionStatus.COMPLETED : MissionStatus.REDEEMED;
			}
		}

		// Missions absent from the saved map are still RUNNING, so they are checked against
		// current stats. Only those still unsatisfied enter the running lists.
		PlayerStats stats = Singleton<PlayerData>.Instance.Stats;

		foreach(Mission mission in missions.Values) {
			// Adds to missionRedeemedCount, which ResetState zeroes.
			if (mission.status == MissionStatus.REDEEMED)
				++missionRedeemedCount;
			else if (mission.status == MissionStatus.RUNNING) {
				SyncMissionStatus(mission, stats);
				if (mission.status == MissionStatus.RUNNING) {
					runningMissionsByKind[mission.desc.kind].Add(mission);
				}
			}

		}
	}

	/// <summary>
	/// Decides completion for each kind from cumulative stats rather than events. For example, a
	/// MATCH_CAREER mission with numSteps 10 completes once totalArenaWins reaches 10. Kinds
	/// without a case never complete here. Unlike CompleteMission, it only sets the status and
	/// reports the achievement, sends no analytics or event, and leaves running lists to the
	/// caller.
	/// </summary>
	public void SyncMissionStatus(Mission mission, PlayerStats stats) {
		bool statisfied = false;
		int numSteps = mission.desc.numSteps;

		switch (mission.desc.kind) {
		case MissionDesc.Kind.BELT_WON:
			statisfied = stats.getTotalBelt(mission.desc.param1, mission.desc.param2) >= numSteps;
			break;
		case MissionDesc.Kind.MATCH_CAREER:
			statisfied = stats[PlayerStats.Field.totalArenaWins] >= numSteps;
			break;
		case MissionDesc.Kind.WIN_BETTING:
			statisfied = stats[PlayerStats.Field.totalBettingWins] >= numSteps;
			break;
		case MissionDesc.Kind.SELL_BOXER:
			statisfied = stats[PlayerStats.Field.totalMarketSold] >= numSteps;
			break;
		case MissionDesc.Kind.BUY_ITEM_CAT:
			statisfied = stats[mission.desc.param1] >= numSteps;
			break;
		case MissionDesc.Kind.DO_TRAINING:
			statisfied = stats[mission.desc.param1] >= numSteps;
			break;
		case MissionDesc.Kind.BUY_BOXER_CAT:
			statisfied = stats.GetBoughtBoxers(mission.desc.param1) >= numSteps;
			break;
		default:
			// do nothing. Available mission need no statistics to complete
			break;
		}

		if ( statisfied ) {
			mission.status = MissionStatus.COMPLETED;
			GameManager.Instance.SocialAPI.ReportAchievement( mission.desc.id );
		}
	}

	/// <summary>
	/// Only COMPLETED missions can be redeemed. Local state changes only inside OnComplete, after
	/// the request finishes.
	/// </summary>
	public void RedeemMissionReward( Mission rm) {
		if (rm.status == MissionStatus.COMPLETED ) {
			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/me/missions");
			cmd.SetArg ("mission", rm.desc.id);
			cmd.OnComplete += (AsyncCommand request) => {
				rm.status = MissionStatus.REDEEMED;
				runningMissionsByKind[rm.desc.kind].Remove(rm);

				Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.MISSION_REWARD, rm);
				// The gem reward is converted to coins for the analytics value.
				Analytics.SendDesignEvent(Analytics.EventArea.GP, VirtualCurrency.ConvertToCoins(rm.desc.reward.gems), "GYM_MISSIONS", "Redeem", rm.desc.id);

				// The first-time event fires when the count reaches exactly 2, and that count
				// includes missions loaded as already redeemed.
				if ( (++missionRedeemedCount) == 2) {
					Analytics.SendFTE("GymMissionRedeem");	
				}
			};
			cmd.Send ();

		}
	}

	/// <summary>
	/// Guarded on RUNNING, so a mission is completed, reported and announced at most once. Callers
	/// remove it from the running list themselves.
	/// </summary>
	void CompleteMission( Mission rm) {
		if (rm.status == MissionStatus.RUNNING) {
			rm.status = MissionStatus.COMPLETED;
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "GYM_MISSIONS", "Completed", rm.desc.id);
			GameManager.Instance.SocialAPI.ReportAchievement(rm.desc.id);
			Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.MISSION_COMPLETED, rm.desc);
		}
	}

	/// <summary>
	/// Maps each event to the mission kind it can advance, reads the matching stat at event time,
	/// and compares it with each running mission's numSteps.
	/// </summary>
	public void OnPublisherEvent( GameEvent eventID, params object[] param ) {
		switch (eventID) {
		case GameEvent.CHARACTER_SOLD:
			CompleteSimpleMission(MissionDesc.Kind.SELL_BOXER, PlayerData.Instance.Stats[PlayerStats.Field.totalMarketSold]);
			break;
		case GameEvent.BETTING_WON:
			CompleteSimpleMission(MissionDesc.Kind.WIN_BETTING, Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalBettingWins]);
			break;
		case GameEvent.TRAINING_CONSUMED:
		case GameEvent.MINIGAME_COMPLETED: {
				// Training and minigame events both carry the stats key as param[0] and advance
				// DO_TRAINING missions.
				string param1 = param[0] as string;
				CompleteMission(MissionDesc.Kind.DO_TRAINING, param1, PlayerData.Instance.Stats[param1]);
			}
			break;
		case GameEvent.CHALLENGE_MATCH_COMPLETED:
			CompleteSimpleMission(MissionDesc.Kind.MATCH_CAREER, PlayerData.Instance.Stats[PlayerStats.Field.totalArenaWins]);
			break;
		case GameEvent.ITEM_BOUGHT: {
				ShopProductProxy item = param[0] as ShopProductProxy;
				// The item category serves both as the stats key and as the value matched against
				// the mission's param1.
				CompleteMission(MissionDesc.Kind.BUY_ITEM_CAT, item.Category, PlayerData.Instance.Stats[item.Category]);		
			}
			break;
		case GameEvent.CHARACTER_BOUGTH: {
				if (param != null) {
					Character character = param[0] as Character;
					CompleteMission(MissionDesc.Kind.BUY_BOXER_CAT, character.Weight, PlayerData.Instance.Stats.GetBoughtBoxers(character.Weight));
				}
			}
			break;
		case GameEvent.BELT_ACHIEVED:
			// Belts are checked only for the weight category that CharacterManager reports as
			// current.
			CheckBeltMission( MissionDesc.Kind.BELT_WON, CharacterManager.CurrentCategory() );
			break;
		}
	}

	/// <summary>
	/// Walks backward so that RemoveAt(i) does not shift entries still to be visited. It matches
	/// param2 against the weight category and compares the belt total for param1 and param2 with
	/// numSteps.
	/// </summary>
	void CheckBeltMission( MissionDesc.Kind kind, string weightCategory) {
		if (runningMissionsByKind.ContainsKey(kind) && runningMissionsByKind[kind].Count > 0) {
			PlayerStats stats = PlayerData.Instance.Stats;
			List<Mission> lstMissions = runningMissionsByKind[kind];
			for (int i = lstMissions.Count - 1; i >= 0; i--) {
				Mission mission = lstMissions[i];
				if (mission.desc.param2 == weightCategory) {
					bool statisfied = stats.getTotalBelt(mission.desc.param1, mission.desc.param2) >= mission.desc.numSteps;
					if (statisfied) {
						CompleteMission(mission);
						lstMissions.RemoveAt(i);
					}
				}
			}
		}
	}

	// complete the mission if value >= numSteps
	void CompleteSimpleMission( MissionDesc.Kind kind, int value) {
		// Every running mission of the kind whose threshold the value reaches completes in one
		// pass. For example, value 5 completes missions with numSteps 3 and 5 but not 10.
		if (runningMissionsByKind.ContainsKey(kind) && runningMissionsByKind[kind].Count > 0) {
			List<Mission> lstMissions = runningMissionsByKind[kind];
			for (int i = lstMissions.Count - 1; i >= 0; i--) {
				Mission mission = lstMissions[i];
				if ( value >= mission.desc.numSteps ) {
					CompleteMission(mission);
					lstMissions.RemoveAt(i);
				}
			}
		}
	}

	// complete the first mission where param1 == param && value >= numSteps
	void CompleteMission( MissionDesc.Kind kind, string param, int value) {
		// Unlike CompleteSimpleMission, it requires param1 to equal param and stops after the
		// first match counted from the end of the list. A value of 0 never completes a mission,
		// even when numSteps is 0.
		if (runningMissionsByKind.ContainsKey(kind) && runningMissionsByKind[kind].Count > 0) {
			List<Mission> lstMissions = runningMissionsByKind[kind];
			for (int i = lstMissions.Count - 1; i >= 0; i--) {
				Mission mission = lstMissions[i];
				if (mission.desc.param1 == param && value > 0 && value >= mission.desc.numSteps ) {
					CompleteMission(mission);
					lstMissions.RemoveAt(i);
					break;
				}
			}				
		}
	}
}
