/*
 * Game event that shows the tournament-completed popup once the tournament is over, no loading
 * screen is up and notifications are enabled. It then reports completion only after that popup has
 * opened and closed again. At that point it backs out of the tournament view and runs the optional
 * callback.
 */
using System ;
using UnityEngine ;

using BT = RenmeVia.BalanceTables ;

public class TournamentCompletedEvent : GameEventAction 
{
	bool mShown = false ;
    GameObject mDialog = null;
    System.Action onCompleted = null;

    public TournamentCompletedEvent(System.Action action = null)
	{
		this.name = "TournamentOver" ;
        onCompleted = action;
    }

    public override void Execute(GameEventsTrigger trigger)
	{
		if( UIManager.Instance.IsLoadingScreenActive )
			return ;

        if (!Singleton<TournamentManager>.Instance.NotificationEnabled)
            return;

        if (Singleton<TournamentManager>.Instance.IsTournamentOver()) {
            UIManager.ShowPopup(trigger.tournamentCompletedDlg);
            mDialog = trigger.tournamentCompletedDlg;
            mShown = false;
        }
    }

    public override bool IsCompleted()
	{
        // When Execute returned early, mDialog stays null, so the event finishes at once without
        // showing anything.
        if (!mDialog)
            return true;

        // The first polls only record whether the popup has become visible, so a popup that has
        // not opened yet is not taken for a closed one.
        if (!mShown) {   
            mShown = mDialog.activeSelf;
            return false;
        } else {
			if (!mDialog.activeSelf) 
			{
                if( UIManager.Instance.CurrentPanel == "TournamentView" )
                   UIManager.Instance.Back();

                if (onCompleted != null)
                    onCompleted();

                return true;
			}
			else
				return false ;
		}    
	}
}
