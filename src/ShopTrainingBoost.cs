/*
 * Shop entry for a training boost. It greys itself out and disables its buy button when no action
 * would raise any of the first five stats above the boost already active.
 */
using UnityEngine;

public class ShopTrainingBoost : ShopBaseItem {
	
	public GameObject stats;
	
	public override void Refresh() {
		base.Refresh();
		FillUpgradableActions (stats, item.actions, 0);
	}
	
	public void CheckItemEnabled( TrainingActivity currentActivity, TrainingBoost trainingBoost ) {
		
		bool newValue;
		
		if( trainingBoost != null ) {
			
			newValue = false;			
			foreach( var action in proxy.Details.actions) {
				// An action counts if its first upgrade value beats the current boost for any of
				// stats 0 to 4; the inner loop also stops as soon as one does.
				for(int i=0;i<5 && !newValue; ++i) {					
					int boost = trainingBoost.GetBoost( CharacterAttributes.stats[i] );					
					newValue |= action.updgradeValues[0] > boost;
				}
				// Stops once an action improves a stat, so later actions need not be checked.
				if(newValue) {
					break;
				}
			}			
		}else {
			// With no active boost the item always stays enabled.
			newValue = true;
		}
		
		this.GetComponent<GrayWidgets>().SetWidgetGrayed(!newValue);
		this.btnBuy.GetComponent<Collider>().enabled = newValue;
	}
}
