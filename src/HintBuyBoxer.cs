using UnityEngine;

/// <summary>
/// Hint raised by a game event whose text depends on how many boxers there are and whether the
/// market is locked. More than one boxer, or a locked market, gives a plain alert; otherwise a
/// dialog offers to go to the market. Execute sets mShown and either dialog callback clears it.
/// Only after that does IsCompleted report done and ask the main menu for the next hint.
/// </summary>
public class HintBuyBoxer : GameEventAction {

	private bool mShown;

	public override void Execute (GameEventsTrigger ge)
	{
		// The boxer-count check runs first, so a player with several boxers gets the multi text
		// even when the market is locked.
		if ( Singleton<CharacterManager>.Instance.Characters.Count > 1 )
		{
			UIManager.ShowAlert(TextManager.GetText("HINT_BUY_BOXER_MULTI"), this, "OnDialogClosed");
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "BuyBoxer1", "View" );
		}
		else if ( Singleton<PlayerData>.Instance.Features.IsLocked( GameFeature.MARKET) )
		{
			UIManager.ShowAlert(TextManager.GetText("HINT_BUY_BOXER"), this, "OnDialogClosed");
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "BuyBoxer1", "View" );
		}
		else
		{
			UIManager.ShowActionDialog( TextManager.GetText("HINT_BUY_BOXER_MARKET"), TextManager.GetText("TXT_goto_market"), this, "OnDialogAction", "OnDialogClosed");
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "BuyBoxer2", "View" );	
		}
		
		mShown = true;
	}
	
	public override bool IsCompleted ()
	{
		// The action stays incomplete while the dialog is open.
		if ( mShown == true ) 
		{
			return false;
		}
		MainMenu.GetInstance().CheckNextHint();
		return true;
	}

	private void OnDialogAction (GameObject dlg)
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "BuyBoxer2", "Use" );
		MainMenu.GetInstance().GoToMarket();   
		mShown = false;
	}
	
	private void OnDialogClosed (GameObject dlg)
	{
		mShown = false;	
	}
}
