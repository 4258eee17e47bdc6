/*
 * Shows a leaderboard for the category chosen in a tab bar. Each fetch first returns the current
 * rows to a pool and clears the list, then requests the top numRankings entries. The answer is
 * parsed into pooled or new rows and shown. If the player is not among them but has a positive
 * score in that category, a second request fetches only the player's own rank for the separate
 * player row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ranking : MonoBehaviour {

	public	GameObject		playerDetailsView;
	/// <summary>
	/// Number of top entries requested per fetch, also used as the initial list capacity.
	/// </summary>
	public	int				numRankings = 25;

	// set by editor
	public	GameObject		prefab;
	public	GameObject		scrollView;
	public	GameObject		playerRow;

	bool					started = false;

	public	TabBar			tabs;

	UIArrayListWrapped		listView;
	/// <summary>
	/// Rows recycled between fetches: ClearRanking fills it and OnRankingFetched takes rows from
	/// its end.
	/// </summary>
	BetterList<RankRow>		objectPool;

	List<RankRow>			listAdapter;

	RankRow 				playerRank;
	/// <summary>
	/// OnChangePanel sets it so that RefreshContents refetches. Each fetch and opening a profile
	/// clear it.
	/// </summary>
	bool					needRefresh = false;

	void Start() {
		Init();
	}

	void Init() {
		// The player's row starts with the local name and social id; only rank and points are
		// filled in later.
		playerRank = new RankRow(Singleton<PlayerData>.Instance.Player.playerName, Singleton<PlayerData>.Instance.Player.fbUserID);
		listView = scrollView.GetComponentInChildren<UIArrayListWrapped>();
		listAdapter = new List<RankRow>(numRankings);
		objectPool = new BetterList<RankRow>();

		tabs.tabEventDelegate += OnTabChanged;
		tabs.SetCurrentSelection( "GLOBAL" );

		started = true;
		needRefresh = true;

		FetchRankFromServer();
	}

	void OnTabChanged( string tab , bool active) {
		if ( active ) {

			// The "gamecenter" child is shown only for tabs whose name starts with GLOBAL.
			UITools.SetActive( tabs.transform, "gamecenter" , (tab.StartsWith( "GLOBAL" )) );
			FetchRankFromServer();
		}
	}

	void OnChangePanel() {
		needRefresh = true;
	}

	void RefreshContents() {
		if ( started && needRefresh) {
			FetchRankFromServer();
		}
	}

	/// <summary>
	/// Reads the category from the current tab selection, so a tab change must be applied before
	/// this is called.
	/// </summary>
	void FetchRankFromServer() {

		string category = tabs.selection;

		ClearRanking();
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "GYM_RANKING", Analytics.RankingCategory(category));

		Singleton<PlayerData>.Instance.Tutorial.SetFTE( FirstTimeEvent.GymRankingGlobal );

		FetchTopPlayers( category, numRankings );

		needRefresh = false;
	}

	void FetchTopPlayers( string category, int numRankings) {
		ChallengeCommand request = new ChallengeCommand(HttpVerb.Get);
		request.Path = string.Format("/ranking/{0}/top", category);
		request.SetArg("count", numRankings);
		request.OnComplete += OnRankingFetched;
		request.Send();
	}

	void FetchPlayerPos( string category ) {
		ChallengeCommand request = new ChallengeCommand(HttpVerb.Get);
		request.Path = string.Format("/ranking/{0}/myrank", category);
		request.OnComplete += OnRankFetched;
		request.Send();
	}

	/// <summary>
	/// Moves rows to the pool before clearing so they can be reused, then shows the player row with
	/// rank and points at -1.
	/// </summary>
	void ClearRanking() {
		playerRank.points = -1;
		playerRank.rank = -1;
		foreach (RankRow row in listAdapter) {
			objectPool.Add(row);
		}
		listAdapter.Clear ();
		listView.Contents = null;
		playerRow.GetComponent<RankingRow>().SetPlayerInfo( playerRank );
	}

	void OnRankFetched( AsyncCommand cmd) {
		// Only rank and points are parsed from this answer, and the row is marked as the player's.
		Dictionary<string,object> data = cmd.GetJsonObject();
		playerRank.ParseRankScore(data);
		playerRow.GetComponent<RankingRow>().SetPlayerInfo( playerRank );
	}

	void OnRankingFetched(AsyncCommand cmd) {
		ulong playerId = Singleton<PlayerData>.Instance.Player.userID;
		// Init's fetch and the first tab's may both be pending: each answer replaces the list.
		ClearRanking();

		IList<object> data = cmd.GetJsonList ();
		RankRow playerInfo = null;

		if (data != null) {
			foreach(object json in data) {
				RankRow scoreRecord;
				if (objectPool.size > 0) {
					// Takes the last pooled row, so removing it does not shift the rest of the
					// pool.
					scoreRecord = objectPool[objectPool.size - 1];
					objectPool.RemoveAt( objectPool.size - 1 );
				}
				else
					scoreRecord = new RankRow();

				scoreRecord.ParseFromJSON(json);
				// When the player appears in the top list, that row supplies rank and points
				// directly and no second request is made.
				if (scoreRecord.userId == playerId) {
					scoreRecord.isPlayer = true;
					playerInfo = scoreRecord;
				} else 
					scoreRecord.isPlayer = false;
				listAdapter.Add(scoreRecord);
			}
		}

		listView.Contents = listAdapter;

		if ( playerInfo == null) {
			// GetScore returns 0 for an unknown category, so no rank request is sent in that case
			// or when the score is 0.
			if ( Singleton<PlayerData>.Instance.Scores.GetScore(tabs.selection) > 0 ) {
				FetchPlayerPos( tabs.selection );
			}
		} else {
			playerRank.rank = playerInfo.rank;
			playerRank.points = playerInfo.points;
			playerRow.GetComponent<RankingRow>().SetPlayerInfo( playerRank );
		}
	}

	/// <summary>
	/// Clears needRefresh, cancelling any pending refetch.
	/// </summary>
	void OnShowPlayerProfile(RankRow row) {
		UIManager.Context.SetObject("Participant", row);
		UIManager.ShowView( playerDetailsView, UIManager.OpenMode.SubPanel, null);
		needRefresh = false;
	}
}
