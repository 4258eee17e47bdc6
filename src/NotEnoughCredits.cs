using UnityEngine;

/// <summary>
/// Entry points for running low on currency: an alert linking to the credits shop, a conversion
/// popup, and the shop itself, each logging an analytics view.
/// </summary>
public class NotEnoughCredits : MonoBehaviour 
{
	public GameObject virtualCreditsShop;
	public GameObject missingCoinsDialog;

	string _context;

	public void ShowNotEnoughBucks(int bucks)
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "MONEY_POPUP", "View" );
		UIManager.ShowActionDialog( TextManager.GetText("TXT_alert_no_bucks"), TextManager.GetText("TXT_goto_credits"), 
				this.gameObject, "OnBuyMoreCredits", null);
	}
	
	public void ShowConversionDialog()
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "MONEY_CONV", "View" );
		UIManager.ShowPopup( missingCoinsDialog, false, null );
	}
	
	public void ShowCreditsShop(string currentCurrency)
	{
		// The currency is stored in the UI context before the shop opens. If the shop is already
		// active it gets an OpenShop message instead of being opened again, and no view event is
		// logged.
		UIManager.Context.SetString("Credits/Currency", currentCurrency);
		if ( ! virtualCreditsShop.activeSelf )
		{
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "MONEY", "View" );
			UIManager.ShowView( virtualCreditsShop, UIManager.OpenMode.SubPanel, null );
		}
		else
		{
			virtualCreditsShop.SendMessage("OpenShop");
		}
	}
	
	private void OnBuyMoreCredits(GameObject go)
	{
		// Marks the money popup as where the shop was opened from, then opens the shop on the gems
		// currency.
		UIManager.Context.SetString("CreditShopFrom", "moneypopup");
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "MONEY_POPUP", "Use" );
		ShowCreditsShop("gems");	
	}
}
