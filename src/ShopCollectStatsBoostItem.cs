/*
 * Shop entry for a stat boost: after the base refresh it fills the stats panel from the item's
 * actions and shows a fixed description.
 */
using UnityEngine;

public class ShopCollectStatsBoostItem : ShopBaseItem {
	
	public GameObject stats;
	
    public override void Refresh() {

		base.Refresh();
		FillUpgradableActions (stats, item.actions, 0);
    }
	
	public override void FillDescription( ShopItem shopItem ) {
		UITools.SetLocalizedText(txtDesc, "TXT_fightboost_desc");
	}
}
