/*
 * Drives the league list screen, which has one row per tournament category. Each row is shown as
 * completed, current or locked by comparing its category index with the active tournament's. When
 * no tournament is active, it shows a wait indicator, joins one through TournamentManager and
 * builds the list a frame later. Building also advances the second tutorial and may ask for
 * notification permission. A coroutine then centres the current league and points the tutorial
 * arrow at it. It listens on the manager's redeem chain so a redeem rejoins while the screen is
 * visible.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using RenmeVia;

public class TournamentSelection : MonoBehaviour 
{
	public GameObject prefab;
	public UIGrid grid;
	
	private static System.Action tc;
	private bool recenter = false;
	private bool updateCategories = false;
	
	void Awake()
	{
		// Paired with the unregister in OnDestroy, so the manager's chain stops calling this
		// handler once the object is destroyed.
		Singleton<TournamentManager>.Instance.tournamentRedempt.RegisterHandler(OnTournamentRedempt,false);

		TournamentCategory[] categories = Singleton<TournamentManager>.Instance.categories;
		
		// Rows are added only when the grid starts empty, one per category, so BuildCategoryList
		// can address grid child i by category index i.
		if (grid.transform.childCount == 0) 
		{
			for (int i = 0; i < categories.Length; ++i)
			{
				NGUITools.AddChild(grid.gameObject, prefab);
			}
		}
		
		grid.repositionNow = true; // Always update the layout first
	}
	
	void OnDestroy()
	{
		Singleton<TournamentManager>.Instance.tournamentRedempt.UnRegisterHandler(OnTournamentRedempt);
	}

	/// <summary>
	/// With an active tournament the list is built straight away; otherwise the tournament is
	/// fetched first and the list is built afterwards.
	/// </summary>
	public void RefreshContents()
	{
		TournamentManager tournamentMng = Singleton<TournamentManager>.Instance;

		if (tournamentMng.HasActiveTournament())
		{
			UITools.SetActive(transform, "pleasewait", false);
			BuildCategoryList();
		}
		else
		{
			RetrieveTournament();
		}
	}

	/// <summary>
	/// Returns true only while this screen is enabled and active, claiming the notification so a
	/// HandlerChain skips later handlers; while hidden it returns false and passes it on.
	/// </summary>
	bool OnTournamentRedempt()
	{
		if (enabled && gameObject.activeSelf) {
			RetrieveTournament();
			return true;
		}
		return false;
	}

	private void RetrieveTournament()
	{
		Transform pleaseWait = transform.FindChild("pleasewait");
		pleaseWait.gameObject.SetActive(true);
		// The grid stays hidden until BuildCategoryList re-enables it.
		grid.gameObject.SetActive(false);
		// Once Join reports back, the wait indicator is hidden at once, and the list is built by a
		// coroutine that yields a frame first.
		Singleton<TournamentManager>.Instance.Join(() => {
			StartCoroutine("BuildCategories");
			pleaseWait.gameObject.SetActive(false);
		});
	}

	private void OnNotAvailableCloxed(GameObject dlg) {
		UIManager.Instance.Back();
	}

	IEnumerator BuildCategories()
	{
		yield return null;
		BuildCategoryList();
	}

	/// <summary>
	/// Turns off any tutorial arrows and the wait indicator when the screen closes.
	/// </summary>
	void OnClosing()
	{
		if(Tutorial.Instance.TutorialInProgress)
		{
			Tutorial.Instance.DisableAllArrows();
		}
		
		UITools.SetActive(transform, "pleasewait", false);
	}

	void BuildCategoryList()
	{
		TournamentCategory[] categories = Singleton<TournamentManager>.Instance.categories;
		UserTournament activeTournament = Singleton<TournamentManager>.Instance.activeTournament;
		Character current = CharacterManager.CurrentCharacter();
		Challenge runningChallenge = Singleton<ChallengeManager>.Instance.GetRunningChallenge(current);

		// Stays 0 when no category matches the active one, so the first row is centred.
		int currentItem = 0;
		
		grid.gameObject.SetActive (true);
		for (int i=0; i<categories.Length; ++i) 
		{
			Transform child = grid.transform.GetChild(i);
			TournamentCategory category = categories[i];
			TournamentItem config = child.GetComponent<TournamentItem>();
			
			// Example: with an active category index of 2, categories 0 and 1 show as completed, 2
			// as current and 3 onward as locked.
			if (category.index < activeTournament.category.index )
			{
				config.SetCompleted(category);
			}
			else if (category.index == activeTournament.category.index)
			{
				config.SetCurrent(category, runningChallenge);
				currentItem = i;
			}
			else
			{
				// A locked row receives the category before it, or null for the first row.
				config.SetLocked(category, i == 0 ? null : categories[i-1]);
			}
		}
		
		// Starts the second tutorial the first time this list is built while the tutorial is
		// enabled. If it is already running, it advances to the confirm-fight step.
		if (Tutorial.Instance.SecondTutorial.IsEnabled && !Tutorial.Instance.SecondTutorial.IsRunning)
		{
			Tutorial.Instance.SecondTutorial.Start();
			UIManager.Instance.GetMenuBar().SetTutorialMode(true);
		}
		else if(Tutorial.Instance.SecondTutorial.IsRunning )
		{
			Tutorial.Instance.SecondTutorial.DoStep( FightTutorSteps.Fight_Step2_ConfirmFight );
		}

		string currentLeagueText = TextManager.GetText( activeTournament.category.id  );
		
		Tutorial.Instance.ShowHelpScreenFormat( TutorText.HELP_TOURNAMENTS_LIST, Tutorial.Instance.TutorialInProgress, currentLeagueText, activeTournament.getMaxPositionForPromotion()  );

		// Permission is requested only outside the second tutorial and only when it has not been
		// asked before. Notifications are scheduled in the callback.
		if( !Tutorial.Instance.SecondTutorial.IsEnabled && !AppNotifications.HasAskedPermission() ) {
			AppNotifications.RegisterForNotifications(() => {
				Singleton<TournamentManager>.Instance.ScheduleNotifications();
			});
		}

		StartCoroutine(Recenter(currentItem));
	}
	
	/// <summary>
	/// Centres the grid on the current category's row and, during a tutorial, aims the item arrow
	/// at that row's select button.
	/// </summary>
	IEnumerator Recenter(int currentItem) {
		// Wait one frame since the dialog might not be active
		yield return new WaitForEndOfFrame();
		
		// Runs after the end-of-frame wait so centring happens once the dialog is active.
		grid.GetComponent<UICenterOnChild>().CenterTo (currentItem, true);
		GameObject child = grid.GetComponent<UICenterOnChild>().centeredObject;
		
		if (Tutorial.Instance.TutorialInProgress)
		{
			Tutorial.Instance.EnableTutorialArrow("ItemArrow", true);
			Tutorial.Instance.SetArrowTarget("ItemArrow", child.GetComponent<TournamentItem>().btnSelect);
		}
	}

	void OnTournamentSelected()
	{
		// DontRequireReceiver keeps this from raising an error when no parent handles the message.
		SendMessageUpwards("ShowCurrentTournament", SendMessageOptions.DontRequireReceiver);

		if( Tutorial.Instance.SecondTutorial.IsRunning )
		{		
			Tutorial.Instance.SecondTutorial.DoStep( FightTutorSteps.Fight_Step3_ConfirmTournament );
		}	
	}
}
