using UnityEngine;

/// <summary>
/// Event action that shows a sell-boxer dialog with a market button. It stays incomplete until the
/// player picks either button, then asks the main menu for the next hint.
/// </summary>
public class HintSellBoxer : GameEventAction
{
	private bool mShown;
	
	public override void Execute (GameEventsTrigger ge)
	{
		UIManager.ShowActionDialog( TextManager.GetText("HINT_SELL_BOXER"), TextManager.GetText("TXT_goto_market"), this, "OnDialogAction", "OnDialogCancel");
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "SellBoxer", "View" );
		mShown = true;
	}
	
	public override bool IsCompleted ()
	{
		if ( mShown == true ) 
		{
			return false;
		}
		// CheckNextHint runs on every IsCompleted call made after the dialog has closed.
		MainMenu.GetInstance().CheckNextHint();
		return true;
	}

	private void OnDialogAction (GameObject dlg)
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "SellBoxer", "Use" );
		MainMenu.GetInstance().GoToMarket();
		mShown = false;
	}
	
	private void OnDialogCancel (GameObject dlg)
	{
		mShown = false;
	}
}
