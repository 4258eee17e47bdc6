/*
 * Routes between the tournament and challenge screens. The entry points pick a view from the
 * current boxer's running challenge. After a challenge completes, the belt view comes first, then
 * the level-up view, then AfterLevelUp. BoxerLevelUp reaches AfterLevelUp through
 * SendMessageUpwards, and AfterBeltUnlocked continues the chain after the belt step.
 */
using UnityEngine;

public class TournamentChallengesController : MonoBehaviour {

	public GameObject tournamentListView;
	public GameObject tournamentView;
	public GameObject challengeListView;
	public GameObject matchSelectionView;
	public GameObject matchResultsView;
	public GameObject challengeResultsView;
	public GameObject beltUnlockedView;
	public GameObject boxerLevelUp;
	public GameObject challengeLoading;
	public GameObject challengePresentation;

	/// <summary>
	/// Set in OnChallengeCompleted and read in AfterLevelUp. A lost challenge sends the player to
	/// the boxers screen.
	/// </summary>
	bool challengeWon;

	public bool forcePresentation;
	
	public bool forceLoading;
	// Entry point
	public void PlayMatch()
	{
		// check if character has pending match
		Character character = CharacterManager.CurrentCharacter();
		Challenge pending = Singleton<ChallengeManager>.Instance.GetRunningChallenge(character);
		// With no running challenge, the challenge list flow opens. A challenge in progress opens
		// match results if the current battle has them, otherwise match selection. A finished one
		// opens challenge results, and any other state opens match selection.
		if (pending == null) {
			OpenChallenges(character);
		} else if (pending.in_progress) {
			// into match
			if (pending.HasCurrentBattleResults()) {
				UIManager.ShowView(matchResultsView, UIManager.OpenMode.SubPanel, null);			
			} else {
				UIManager.ShowView(matchSelectionView, UIManager.OpenMode.SubPanel, null);
			}
		} else if (pending.WasLastMatch()) {
			UIManager.ShowView(challengeResultsView, UIManager.OpenMode.SubPanel, null);												
		} else {
			UIManager.ShowView(matchSelectionView, UIManager.OpenMode.SubPanel, null);		
		}
	}	

	void OpenChallenges (Character boxer)
	{
		var challenges = Singleton<ChallengeManager>.Instance.GetChallengesArray(boxer);
			// The new-challenge presentation wins over loading, and loading wins over the list.
			// forcePresentation and forceLoading force those branches, and a null or empty
			// challenge list also shows loading.
			if (GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.NEW_CHALLENGES, boxer) ||
					forcePresentation) 
			{
							UIManager.ShowView(challengePresentation, UIManager.OpenMode.SubPanel, null);
			} else if (challenges==null || challenges.Count==0 || forceLoading) {
					UIManager.ShowView(challengeLoading, UIManager.OpenMode.SubPanel, null);
			} else {
									UIManager.ShowView(challengeListView, UIManager.OpenMode.SubPanel, null);
			}
	}
	
	public void ChallengePresentationShown()
	{
		// Presentation is followed by loading, and OnChallengeLoadingCompleted then shows the
		// list.
		UIManager.ShowView(challengeLoading, UIManager.OpenMode.SubView, null);
	}
		
	// Entry point external
	public void ShowTournamentList()
	{		
		UIManager.ShowView(tournamentListView, UIManager.OpenMode.Panel, null);		
	}
	
	public void ShowCurrentTournament()
	{
		// check if character has pending match
		Character character = CharacterManager.CurrentCharacter();
		Challenge pending = Singleton<ChallengeManager>.Instance.GetRunningChallenge(character);
		// Unlike PlayMatch, this checks WasLastMatch before NeedShowResults and does not look at
		// in_progress.
		if (pending == null) {
			UIManager.ShowView(tournamentView, UIManager.OpenMode.SubPanel, null);
		} else if (pending.WasLastMatch()) {
			UIManager.ShowView(challengeResultsView, UIManager.OpenMode.SubPanel, null);										
		} else if (pending.NeedShowResults) {
			UIManager.ShowView(matchResultsView, UIManager.OpenMode.SubPanel, null);			
		} else {
			UIManager.ShowView(matchSelectionView, UIManager.OpenMode.SubPanel, null);			
		}
	}

	public void ShowMatchResults()
	{		
		UIManager.ShowStack(matchResultsView, tournamentListView);
	}

	public void ShowChallengeResults()
	{		
		UIManager.ShowStack(challengeResultsView, tournamentListView);
	}
	
		
	public void OnChallengeStarted(Challenge challenge)
	{
		UIManager.ShowView(matchSelectionView, UIManager.OpenMode.Panel, tournamentListView);
	}
	
	public void OnChallengeLoadingCompleted()
	{		
		UIManager.ShowView(challengeListView, UIManager.OpenMode.SubView, null);
	}
	
	public void OnBattleCompleted(Challenge challenge)
	{		
		// Ignored while this controller's object is inactive.
		if (gameObject.activeSelf) {
			if (challenge.WasLastMatch()) {
				UIManager.ShowView(challengeResultsView, UIManager.OpenMode.SubView, null);
			} else {			
				UIManager.ShowView(matchSelectionView, UIManager.OpenMode.SubView, null);
			}
		}
	}
	
	public void OnChallengeCompleted (Challenge challenge)
	{		
		GameManager.Instance.PostScores();
		Character boxer = challenge.Player;
		challengeWon = challenge.is_won;
		Singleton<PlayerData>.Instance.CheckFeatureUnlocked();
		// Only one view opens here. If both a belt event and a level-up event exist,
		// AfterBeltUnlocked checks for level-up again later.
		if (GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.BELT_EARNED, boxer)) {
			UIManager.ShowView(beltUnlockedView, UIManager.OpenMode.SubView, null);
		} else if (GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.LEVEL_UP, boxer)) {
			UIManager.ShowView(boxerLevelUp, UIManager.OpenMode.SubView, null);
		} else {
			AfterLevelUp();
		}
	}
	
	public void AfterBeltUnlocked() 
	{
		Character boxer = CharacterManager.CurrentCharacter();
		if (GameManager.Instance.Events.GetEventForCharacter(GameEvents.BoxerEvent.LEVEL_UP, boxer)) {
			UIManager.ShowView(boxerLevelUp, UIManager.OpenMode.SubView, null);
		} else {
			AfterLevelUp();
		}
	}
	
	public void AfterLevelUp() 
	{
		PlayerData playerData = Singleton<PlayerData>.Instance;
		// While the main tutorial is running, every outcome goes to the main page.
		if (!Tutorial.Instance.MainTutorial.IsRunning) {
			// A loss, or an arena match total of exactly 2, goes to the boxers screen. Otherwise a
			// pending feature unlock goes back one view, and a running training with the market
			// unlocked goes to the main page. An active tournament reopens its view, and anything
			// else goes back one view.
			if (playerData.Stats[PlayerStats.Field.totalMatchArena] == 2 || !challengeWon) {
				UnityEngine.GameObject.Find("MainMenu").GetComponent<MainMenu>().GoToBoxers(null);
			} else if (playerData.Features.HasPendingUnlock) {
										UIManager.Instance.Back(1);
								} else if (playerData.Features.IsUnlocked(GameFeature.MARKET) && 
									CharacterManager.CurrentCharacter().HasRunningTraining()) {
										// force go to main menu
										UnityEngine.GameObject.Find("MainMenu").GetComponent<MainMenu>().GoToMainPage();
								} else if (Singleton<TournamentManager>.Instance.HasActiveTournament()) {
										UIManager.ShowView(tournamentView, UIManager.OpenMode.Panel, tournamentListView);
								} else {
				UIManager.Instance.Back(1);
			}
		} else {
			UnityEngine.GameObject.Find("MainMenu").GetComponent<MainMenu>().GoToMainPage();
		}

	}
	
}
