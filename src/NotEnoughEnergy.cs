using UnityEngine;

/// <summary>
/// Handles running out of energy by offering a way forward that depends on the player's situation.
/// With more than one boxer the dialog offers switching boxers or the energy shop; with the market
/// unlocked it offers the market or the shop; otherwise it offers only the shop. Each variant has
/// its own button handlers, so analytics can tell which dialog and which choice led to the shop.
/// </summary>
public class NotEnoughEnergy : MonoBehaviour {

	public GameObject energyShop;
	public GameObject actionDialog;
		
	public void ShowNotEnoughEnergy()
	{
		// Only one branch fills this params object, and it is shown once below.
		UIDialogParams option = new UIDialogParams();
		// The checks run in order, so a player with several boxers gets the boxer option even when
		// the market is unlocked.
		if(Singleton<CharacterManager>.Instance.Characters.Count > 1)
		{
			option.InitializeOption(TextManager.GetText("TXT_alert_no_energy_select"), TextManager.GetText("TXT_goto_boxers"), TextManager.GetText("TXT_goto_energy"), gameObject, "OnGoToBoxer", "OnGoToEnergyShop2" );
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy2", "View" );
		}
		else if(Singleton<PlayerData>.Instance.Features.IsUnlocked(GameFeature.MARKET))
		{
			option.InitializeOption(TextManager.GetText("TXT_alert_no_energy_market"), TextManager.GetText("TXT_goto_market"), TextManager.GetText("TXT_goto_energy"), gameObject, "OnGoToMarket", "OnGoToEnergyShop3" );
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy3", "View" );
		}
		else
		{
			option.InitializeAction(TextManager.GetText("TXT_alert_no_energy_multi"), TextManager.GetText("TXT_goto_energy"), gameObject, "OnGoToEnergyShop1", null);
			Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy1", "View" );
		}
		UIManager.ShowDialog(actionDialog, option);
		// This is logged for every variant, tagged with the current category.
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "ENERGY", "PopUp", CharacterManager.CurrentCategory() );
	}
	
	public void ShowEnergyShop()
	{
		// Opens the shop from outside the dialog and logs a generic use, unlike the numbered
		// handlers.
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy", "Use" );
		UIManager.ShowView(energyShop, UIManager.OpenMode.SubPanel, null);
	}

	public void OnGoToEnergyShop1 (GameObject go)
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy1", "UseEnergy" );
		UIManager.ShowView(energyShop, UIManager.OpenMode.SubPanel, null);
	}
	
	public void OnGoToEnergyShop2 (GameObject go)
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy2", "UseEnergy" );
		UIManager.ShowView(energyShop, UIManager.OpenMode.SubPanel, null);
	}
	
	public void OnGoToEnergyShop3 (GameObject go)
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy3", "UseEnergy" );
		UIManager.ShowView(energyShop, UIManager.OpenMode.SubPanel, null);
	}
	
	public void OnGoToBoxer(GameObject go )
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy2", "UseBoxer" );
		MainMenu.GetInstance().GoToBoxers(null);
	}
	
	public void OnGoToMarket(GameObject go )
	{
		Analytics.SendDesignEvent( Analytics.EventArea.GP, "HINT", "Energy3", "UseMarket" );
		MainMenu.GetInstance().GoToMarket();
	}
}
