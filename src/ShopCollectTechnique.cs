/*
 * Shop entry for a fight technique. It shows the first action's first upgrade value as a
 * percentage and picks its label and description text keys by the action's fightParam. Only
 * CriticalHit, KoRecovery and Chance have text; any other value leaves the labels as they were.
 */
using UnityEngine;

public class ShopCollectTechnique : ShopBaseItem {
	
	public GameObject fightParam;
	
	public override void Refresh() {
		base.Refresh();
		FillFightParam();	
	}
	
	private void FillFightParam() {
		
		// Expects the item to have at least one action with at least one upgrade value.
		ItemAction fightAction = item.actions[0];
		UITools.SetLabelIncrementPercent(fightParam, "txt_statValue", fightAction.updgradeValues[0]);
			
		if( fightAction.descriptor.fightParam == "CriticalHit" )
		{
			UITools.SetLocalizedText(fightParam, "txt_statDesc", "TXT_LETHALKO");
		}
		else if( fightAction.descriptor.fightParam == "KoRecovery" )
		{
			UITools.SetLocalizedText(fightParam, "txt_statDesc", "TXT_KORECOVERY");
		}
		else if( fightAction.descriptor.fightParam == "Chance" )
		{
			UITools.SetLocalizedText(fightParam, "txt_statDesc", "TXT_MEDIKIT");
		}
	}
	
	public override void FillDescription( ShopItem shopItem ) {
		
		// Reads the shopItem it is given rather than the bound item.
		ItemAction fightAction = shopItem.actions[0];
		if (fightAction.descriptor.fightParam == "CriticalHit") {
			UITools.SetLocalizedText(txtDesc, "TXT_LETHALKO_desc");
		} else if (fightAction.descriptor.fightParam == "KoRecovery") {
			UITools.SetLocalizedText(txtDesc, "TXT_KORECOVERY_desc");
		} else if (fightAction.descriptor.fightParam == "Chance") {
			UITools.SetLocalizedText(txtDesc, "TXT_MEDIKIT_desc");
		}
	}
}
