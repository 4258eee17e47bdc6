/*
 * Leaderboard screen for the active tournament, driven by a state machine in Update. BUILD_LAYOUT
 * lays out pooled group headers and participant rows, and REFRESH_PAGE requests rankings or
 * completes a tournament that is no longer running. RefreshParticipants fills the rows and
 * switches to CHECK_POS, which plays the position-change animation. Rows and headers come from
 * hidden pools created in Awake and go back to them in Clear. The screen listens on the manager's
 * over and redeem chains: it rebuilds after a redeem and queues a completed-tournament event once
 * final results exist.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using RenmeVia;
using BC_Json;

public class TournamentView : MonoBehaviour
{

	/// <summary>
	/// rowGroupSize sizes the group-header pool and rowPoolSize the row pool. AddChild indexes the
	/// pools directly, so a board must need no more headers and rows than these counts.
	/// </summary>
	public int rowPoolSize = 10;
    public int rowGroupSize = 30;
    
	public GameObject posChangedPrefab;
	public GameObject rowPrefab;
	public GameObject groupPrefab;

	public Transform grid;
	public float spacing;
	public float groupSpacing;

	public UIImageButtonEx playMatch;

	public GameObject tournamentCompletedDlg;
	
	public GameObject participantGymView;


    
    private enum MenuAction
	{
		BUILD_LAYOUT,
		REFRESH_PAGE,
		CHECK_POS,
		NONE
	};
    
	private MenuAction state = MenuAction.NONE;
	
	/// <summary>
	/// Row of the local player in rows, or -1 when none is flagged.
	/// </summary>
	private int userRowIndex = -1;

	public UILabel pageTitle;
	
	private List<GameObject> groupPool = null;
    private List<GameObject> rowPool = null;
    private List<GameObject> rows = null;
	private TournamentManager tournamentMng;

	private bool recenter = false;
	private bool forceRebuild = false;
	
	private int rowUsed = 0;
	private int groupUsed = 0;

	private void Awake()
	{
		groupPool = new List<GameObject>(rowGroupSize);
		rowPool = new List<GameObject>(rowPoolSize);
		rows = new List<GameObject>(rowPoolSize);
		
		for (int i=0; i<rowGroupSize; ++i) {
			// Pooled objects stay inactive and hidden from the hierarchy until AddChild hands them
			// out.
			GameObject go = UnityEngine.Object.Instantiate(groupPrefab) as GameObject;
			go.hideFlags = HideFlags.HideInHierarchy;
			go.SetActive(false);
			groupPool.Add ( go );
		}

		for (int i=0; i<rowPoolSize; ++i) {
			GameObject go = UnityEngine.Object.Instantiate(rowPrefab) as GameObject;
			go.hideFlags = HideFlags.HideInHierarchy;
			go.SetActive(false);
			rowPool.Add ( go );
		}

		// User line
		userRowIndex = -1;
		
		rowUsed = 0;
		groupUsed = 0;

		
		recenter = true;

		forceRebuild = false;

		tournamentMng = Singleton<TournamentManager>.Instance;
		// The over handler is put at the front so it runs before earlier registrants, and it
		// claims the notification while visible. The redeem handler is appended.
		tournamentMng.tournamentOver.RegisterHandler(OnTournamentOverHandler,true);
		tournamentMng.tournamentRedempt.RegisterHandler(OnTournamentRedempt,false);
	}

	private void OnDestroy()
    {
		if (tournamentMng!=null)
		{
			tournamentMng.tournamentOver.UnRegisterHandler(OnTournamentOverHandler);
			tournamentMng.tournamentRedempt.UnRegisterHandler(OnTournamentRedempt);

		}
		if(groupPool != null)
        	groupPool.Clear();
        if(rowPool != null)
        	rowPool.Clear();
	}

	/// <summary>
	/// Hands out pool entries in order by advancing the caller's counter, reparents the entry under
	/// parent with a reset transform and the parent's layer, and shows it. Entries go back only all
	/// at once, through Clear.
	/// </summary>
	GameObject AddChild(Transform parent, List<GameObject> pool, ref int used)
	{
		GameObject go = pool[used];
		++used;
		
		Transform t = go.transform;
		t.parent = parent;
		t.localScale = Vector3.one;
		go.layer = parent.gameObject.layer;
		
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		go.hideFlags = HideFlags.None;
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Sets the title and help text and locks the close button during the tutorial. The layout
	/// itself is built on the next Update through BUILD_LAYOUT.
	/// </summary>
	private void RefreshContents()
	{
		UITools.SetLocalizedText(pageTitle, tournamentMng.activeTournament.category.id );
		Tutorial.Instance.ShowHelpScreenFormat( TutorText.HELP_TOURNAMENTS_LDB, Tutorial.Instance.TutorialInProgress, tournamentMng.activeTournament.getMaxPositionForPromotion()  );
		
		if( Tutorial.Instance.TutorialInProgress )
		{
			transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().isEnabled = false;
		}

		this.state = MenuAction.BUILD_LAYOUT;
	}

	void OnClosing()
	{
	    if( Tutorial.Instance.TutorialInProgress )
	    {
	        Tutorial.Instance.DisableAllArrows();
	    }
	}
	
	/// <summary>
	/// The next refresh recentres on the player. After a redeem, the old rows are cleared now so
	/// the next build starts fresh.
	/// </summary>
	void OnChangePanel()
	{
		recenter = true;
		
		if (forceRebuild) {
			Clear();
		}
	}
	
	/// <summary>
	/// DetachChildren unparents everything under the grid, and every handed-out header and row is
	/// hidden again. Resetting the counters lets AddChild reuse the pools from index 0.
	/// </summary>
	private void Clear()
	{
		grid.DetachChildren();
		
		for (int i=0; i<groupUsed; ++i) {
			groupPool[i].SetActive(false);
			groupPool[i].hideFlags = HideFlags.HideInHierarchy;
		}
		for (int i=0; i<rowUsed; ++i) {
			rowPool[i].SetActive(false);
			rowPool[i].hideFlags = HideFlags.HideInHierarchy;
		}
		
		rows.Clear();
		rowUsed = 0;
		groupUsed = 0;
	}
	
	
	void Update()
	{
		switch (state) {
			case MenuAction.BUILD_LAYOUT:
				// The layout is rebuilt only when no rows exist yet or a redeem forced it; a
				// forced rebuild clears the existing rows first.
				if (rows.Count == 0 || forceRebuild) {
					if (rows.Count > 0) {
						Clear ();
					}
					
					MakeGridLayout();
				}
				
				state = MenuAction.REFRESH_PAGE;
				break;
				
			case MenuAction.REFRESH_PAGE:
				// Play stays disabled until RefreshParticipants re-enables it from the rankings
				// callback.
				if (tournamentMng.activeTournament.isRunning) 
				{
					playMatch.isEnabled = false;
					tournamentMng.Rankings( RefreshParticipants );
				} 
				else 
				{
					OnTournamentCompleted();
				}
				// Returning to NONE makes each request fire only once; RefreshParticipants later
				// moves to CHECK_POS.
				state = MenuAction.NONE;
				break;
				
			case MenuAction.CHECK_POS:
				// Check the position change
				if (tournamentMng.activeTournament!=null && tournamentMng.activeTournament.isRunning && tournamentMng.activeTournament.isPositionChanged)
				{
					// Animates the signed rank change and then acknowledges it, which makes the
					// current rank the new baseline.
					BonusAnimations.Instance.SpawnPositionChanged( tournamentMng.activeTournament.positionDelta, posChangedPrefab, transform.FindChild("scroll_view").position);
					tournamentMng.activeTournament.isPositionChanged = false;
				}
				
				state = MenuAction.NONE;
				break;
		}
	}
	
	void OnShowingHelp(bool show)
	{
		playMatch.isEnabled = !show;
	}

	void OnPlayMatch(GameObject btn)
	{
        if( Tutorial.Instance.TutorialInProgress )
        {
            Tutorial.Instance.SecondTutorial.DoStep( FightTutorSteps.Fight_Step4_PlayMatch );
        }
		SendMessageUpwards("PlayMatch", SendMessageOptions.DontRequireReceiver);
	}
	
	private bool OnTournamentOverHandler()
	{
		// While hidden, it returns false so the chain keeps looking for another handler.
		if(!gameObject.activeInHierarchy || !gameObject.activeSelf)
			return false;
		
		OnTournamentCompleted();
		return true;
	}
	
	/// <summary>
	/// Only flags a rebuild and returns false, so later handlers on the chain, such as
	/// TournamentSelection's, still run.
	/// </summary>
	private bool OnTournamentRedempt()
	{
		forceRebuild = true;
		return false;
	}
	
	private void OnTournamentCompleted()
	{
		playMatch.isEnabled = false;
		// Uses final results already on hand; otherwise Complete fetches them and calls
		// OnFinalResults.
		if (tournamentMng.HasFinalResults())
		{
			OnFinalResults();
		}
		else
		{
			tournamentMng.Complete(OnFinalResults);
		}
	}

	private void OnFinalResults()
	{
        // Forces a recentre so the final standings open on the player, then queues the
        // completed-tournament event without a callback.
        recenter = true;
        RefreshParticipants();
		GameEventsTrigger.AddEvent( new TournamentCompletedEvent() );
	}

	private void RefreshParticipants()
	{
		// Skipped while hidden; the state then stays as it was.
		if( !gameObject.activeInHierarchy ) return;

        UserTournament userTournament = Singleton<TournamentManager>.Instance.activeTournament;

        userRowIndex = -1;
		// Expects at least as many rows as participants, since row i shows participant i. For
		// example, groups covering ranks 1–30 give 30 rows.
		for (int i=0; i<userTournament.mParticipants.Count; ++i)
		{
			rows[i].GetComponent<PartecipantRow>().SetData(userTournament.mParticipants[i]);
			if (userTournament.mParticipants[i].isPlayer)
				userRowIndex = i;
		}
		
		if( !grid.gameObject.activeSelf)
	        grid.gameObject.SetActive(true);

		grid.GetComponentInParent<UIDraggablePanel>().UpdateScrollbars(true);
		
		if (recenter)
		{
	        // Requires a participant flagged as the player, since userRowIndex is otherwise -1.
	        grid.GetComponentInChildren<UICenterOnChild>().CenterTo( rows[userRowIndex],true );
			UIDraggablePanel d = grid.parent.GetComponent<UIDraggablePanel>();
			if (d.restrictWithinPanel)
				d.RestrictWithinBounds(false);
			
	        recenter = false;
		}
		
		// Play is offered only while the tournament is not over.
		playMatch.isEnabled = ! (tournamentMng.IsTournamentOver());

		if( Tutorial.Instance.TutorialInProgress )
		{
			Tutorial.Instance.EnableTutorialArrow("SmallLeftArrow", true);
			Tutorial.Instance.SetArrowTarget("SmallLeftArrow", playMatch.gameObject );
		}

		// The next Update checks for a position change.
		state = MenuAction.CHECK_POS; 
	}

	// This function builds the grid layout, row by row. 
	void MakeGridLayout()
	{
        UserTournament userTournament = Singleton<TournamentManager>.Instance.activeTournament;

		Vector3 pos = Vector3.zero;
        
		foreach (TournamentGroup group in userTournament.groups)
		{
			// Create group component
			GameObject go = AddChild( grid,  groupPool, ref groupUsed );
			
			SetGroupInfo(go, group, userTournament.category);

			go.transform.localPosition = pos;
            
			// Example with groupSpacing 40 and spacing 20: header at y 0, rows of ranks 1–3 at
			// -30, -50 and -70, and the next header at -110.
			pos.y -= groupSpacing/2 + spacing/2;
		            
			// One row for each rank in the group's inclusive range.
			for (int i=group.minBoardPosition; i <= group.maxBoardPosition; ++i)
			{
				go = AddChild (grid, rowPool, ref rowUsed);
				go.transform.localPosition = pos;
                
				rows.Add(go);

				if (i < group.maxBoardPosition)
				{
		            pos.y -= spacing;
				}
				else
				{
					pos.y -= groupSpacing;
				}
			}
		}

		forceRebuild = false;
		grid.GetComponentInParent<UIDraggablePanel>().ResetPosition();
		// The grid stays hidden until RefreshParticipants fills the rows and shows it.
		grid.gameObject.SetActive(false);
	}

	private void SetGroupInfo(GameObject go, TournamentGroup group, TournamentCategory category)
	{
		TournamentGroupRow config = go.GetComponent<TournamentGroupRow>();
		
		// Only promoting groups show the cup, drawn with the category's icon.
		if (group.promoteToNextCategory){
			config.cup.gameObject.SetActive(true);
			UITools.ChangeSpriteAtPath(config.cup, "scaled/img_cup", category.icon);
		}else{
			config.cup.gameObject.SetActive(false);
		}
		
		UITools.SetLocalizedText(config.groupId, group.id);

		// Each reward label is shown only when its amount is positive.
		if (group.reward.coins > 0 && group.reward.gems >0)
		{
			config.coins.gameObject.SetActive(true);
			config.bucks.gameObject.SetActive(true);
			UITools.SetLabelIncrement(config.coins, group.reward.coins );
			UITools.SetLabelIncrement(config.bucks, group.reward.gems );
		}
		else if (group.reward.coins > 0)
		{
			config.coins.gameObject.SetActive(true);
			UITools.SetLabelIncrement(config.coins, group.reward.coins );
			config.bucks.gameObject.SetActive(false);
		}
		else if (group.reward.gems > 0)
		{
			config.bucks.gameObject.SetActive(true);
			UITools.SetLabelIncrement(config.bucks, group.reward.gems );
			config.coins.gameObject.SetActive(false);
		}
		else
		{
			config.coins.gameObject.SetActive(false);
			config.bucks.gameObject.SetActive(false);
		}
		
		// Runs after the labels are toggled so alignment uses the final set of visible parts.
		config.Align();   
	}

	private void ShowParticipantsGym( TournamentPartecipant row )
	{
		// The gym view reads the participant from the UI context under "Participant".
		UIManager.Context.SetObject("Participant", row );
		UIManager.ShowView(participantGymView, UIManager.OpenMode.SubPanel );
	}
}
