using System.Collections.Generic ;
using UnityEngine;


namespace BoxingRules
{
	/// <summary>
	/// usedFreeKoRestore stays true once any sponsored KO restore is used, until Reset.
	/// </summary>
	public class RestoreItemLogic
	{
		public bool usedFreeKoRestore = false;
		
		public RestoreItemLogic()
		{
			Reset();
		}
		
		public void Reset()
		{
			usedFreeKoRestore = false;
		}
		
		/// <summary>
		/// With no items this returns before koRestoreItems is assigned, so any earlier list stays.
		/// Otherwise KO restores are stored for later, boosts apply now, energy restores are
		/// reported and dropped, and other classes are ignored.
		/// </summary>
		public void CollectAndUseFightItems(Fighter fighter)
		{
			List<string> items = fighter.Items;
			if ( items == null || items.Count == 0)
				return ;
			
			List<ShopItem> boosts = new List<ShopItem>() ;
			List<ShopItem> koRestores = new List<ShopItem>() ;
			List<ShopItem> logicItems = new List<ShopItem>() ;
			
			
			// create the list of item in battle
			foreach(string i in items)
			{
				ShopItem item = Singleton<GameDatabase>.Instance.ShopDB.GetItemById(i);
				
				if ( item.itemClass == ShopItemClass.CollectKORestore )
				{
					koRestores.Add(item);
				}
				else if ( item.itemClass == ShopItemClass.CollectStatsBoost )
				{
					boosts.Add(item);
				}
				else if ( item.itemClass == ShopItemClass.CollectEnergyRestore )
				{
					DbgUtil.Error("Invalid Energy Restore item found" ) ;
				}
				else if ( item.itemClass == ShopItemClass.CollectFightingBoost )
				{
					logicItems.Add(item);
				}
			}
			
			fighter.koRestoreItems = koRestores ;
			
			//  apply boost for this fight
			if ( boosts.Count > 0 )
			    UseBoostItems(fighter, boosts);
			
			if ( logicItems.Count > 0)
				SetBattleLogicItems(fighter, logicItems);
					
			
			string[] arr = new string[items.Count];
			for(int i=0; i< items.Count; ++i)
				arr[i] = items[i];
		}
		
		public void UseBoostItems(Fighter fighter, List<ShopItem> boosts)
		{
			foreach(ShopItem item in boosts)
			{
				foreach(ItemAction act in item.actions)
				{
					for(int i=0; i< CharacterAttributes.numStats; ++i)
					{
						if (act.descriptor.IsStatSet(i) )
						{	
							string statName = CharacterAttributes.stats[i];
							int oldb = fighter.GetStat(statName).boost ;
							// Boosts don't stack: each stat keeps the largest value, so items
							// giving 5 and 8 give 8.
							fighter.GetStat(statName).boost = Mathf.Max(oldb, act.updgradeValues[0]);
						}
					}
				}
			}
			
			// recalculate stat levels
			foreach(string s in CharacterAttributes.stats)
			{
				fighter.GetStat(s).RecalculateLevel();
			}
		}
		
		public void SetBattleLogicItems(Fighter fighter, List<ShopItem> logicItems)
		{
			foreach(ShopItem item in logicItems)
			{
				foreach(ItemAction act in item.actions)
				{
					// since items are used to replace the standard parameters, the items must set all the parameters
					fighter.SetFightingTecnique(act.descriptor.fightParam, item);
				}
			}			
		}
		
		/// <summary>
		/// Only item 0 is considered; its first action's trigger is compared with the hp
		/// percentage. At most one item is used per call.
		/// </summary>
		public void UseKORestoreItemsAuto(float simTime, Fighter fighter, List<SimAction> events)
		{
			// check if there's a quick recovery to use
			if ( fighter.koRestoreItems != null && fighter.koRestoreItems.Count > 0 )
			{
				// items may have different trigger percentage
				// check for the first one ( first one will have lowest trigger perc)
				ItemAction a = fighter.koRestoreItems[0].actions[0];
				if ( fighter.hp.percentace <= a.descriptor.trigger )
				{
					RestoreKOWithItem(simTime, fighter, fighter.koRestoreItems[0], events);
				}
			}
		}
		
		/// <summary>
		/// Restores hp by the first upgrade value and removes the item so it can't fire twice. An
		/// event is logged only when a list is given.
		/// </summary>
		public void RestoreKOWithItem(float simTime, Fighter fighter, ShopItem item, List<SimAction> events)
		{
			if ( item.actions == null)
			{
				DbgUtil.Error("null action for item " + item.id);
			}
			
			ItemAction a = item.actions[0] ;
					
			// restore energy
			fighter.hp.RestorePerc(a.updgradeValues[0]);			                       
			
			// delete item from the list
			if ( fighter.koRestoreItems != null)
				fighter.koRestoreItems.Remove(item) ;
			
			// register event
			if ( events != null) 
			    events.Add(new UseItemEvent(simTime, fighter, item.id, a.updgradeValues[0], true));

			
			usedFreeKoRestore |= item.sponsored;
			
		}
	} // end class RestoreItemLogic 
	
	
} // end namespace
