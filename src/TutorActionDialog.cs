/*
 * Shows a tutorial balloon that sends the player to fights. If TournamentsList is already on top,
 * it switches the menu bar into tutorial mode and closes on click. Otherwise it listens for panels
 * opening, enables the fight tab and arrow, and closes itself once TournamentsList opens.
 */
using UnityEngine;

public class TutorActionDialog : MonoBehaviour
{
	bool closeOnClick = false;

	void RefreshContents()
	{
		if (UIManager.Instance.menuStack.GetTop().name.StartsWith("TournamentsList")) {			
			UIManager.Instance.GetMenuBar().SetTutorialMode(true);
			closeOnClick = true;
		} else {
			UIManager.Instance.AddEvenListener( gameObject );
			UIManager.Instance.GetMenuBar().SetTutorialMode( false );
			UIManager.Instance.GetMenuBar().EnableTab( "tab_fight", true );
			SingletonMonobehavior< Tutorial >.Instance.EnableTutorialArrow( "FightArrow", true );
			closeOnClick = false;
		}

		UITools.SetLocalizedText( transform, "baloon/txt_message", "TUTOR_FIGHT_STEP_1" );

		Analytics.SendDesignEvent(Analytics.EventArea.NULL, "TUTORIAL", FightTutorSteps.Fight_Step1_PopupGotoFight.ToString());
	}
	
	void OnClosing()
	{
		// Removes the listener that RefreshContents may have added.
		UIManager.Instance.RemoveEvenListener( gameObject );
	}

	void OnClick()
	{
		if ( closeOnClick )
			UIManager.CloseView( gameObject );
	}
		
	public void OnPanelOpened( GameObject go)
	{
		if (go.name == "TournamentsList") 
		{
			SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow( "FightArrow", false );
			UIManager.CloseView( gameObject );	
		}
	}
}
