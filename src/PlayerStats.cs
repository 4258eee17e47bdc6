/*
 * Keeps a player's lifetime counters in a string-keyed dictionary of ints. It is seeded with a
 * zero entry for each Field name and also holds keys made at run time from training categories,
 * product categories and career names. Game code calls the Update and Increment methods as events
 * happen; they raise counters through the private indexer setters and send a first-time analytics
 * event when a counter reaches a set count, usually 1. ParseFromJSON loads saved values over the
 * defaults and ToJSON writes out the whole dictionary, run-time keys included. The getters read
 * counters back, and any string key never written reads as 0.
 */
using UnityEngine;
using System.Collections.Generic;



public class PlayerStats
{
	/// <summary>
	/// The member names, not their numbers, are the dictionary and JSON keys, so renaming a member
	/// changes the stored key; getTotalBelt also rebuilds names like totalGoldLIGHT by
	/// concatenation.
	/// </summary>
	public enum Field
	{
		totalWins,//0
		totalLosses,//1
		totalWinsKO,//2
		totalLossesKO,//3
		totalRounds,//4
		totalCoins,//5
		totalGems,//6
		totalBetting,//7
		totalBettingWins,//8
		totalBelts,//9
		totalFriendsMatchesWins,//10
		totalArenaWins,//11
		totalTournaments,//12
		tournamentsWon,//13
		totalTrainings,//14
		totalTrainingStarted,//15
		totalMatchArena,//16
		totalMatchFriends,//17
		totalTrainingBoots,//18
		totalVisualUpgrade,//19
		totalInviteSent,//20
		totalFightSkip1,//21
		totalFightSkip2,//22
		totalBetSkipped,//23
		totalEquipFight,//24
		totalMarketWorldBuy,//25
		totalMarketBaseBuy,//26
		totalMarketSell,//27
		totalMarketSold,//28
		totalMoneyPacks,//29
		totalEnergyPacks,//30
		totalSponsoredEquip,//31
		totalSponsoredMoney,//32
		totalSponsoredEnergy,//33
		totalBronzeLIGHT,//34
		totalSilverLIGHT,//35
		totalGoldLIGHT,//36
		totalBronzeMIDDLE,//37
		totalSilverMIDDLE,//38
		totalGoldMIDDLE,//39
		totalBronzeHEAVY,//40
		totalSilverHEAVY,//41
		totalGoldHEAVY,//42
		totalBoxerLIGHT,//43
		totalBoxerMIDDLE,//44
		totalBoxerHEAVY,//45
		totalEquipBuy,//46
		totalShopBuy,	//47
		totalSpentCoins,	//48
		totalSpentGems			//49
	};
	
	private Dictionary<string,int> _stats;
	/// <summary>
	/// Cached enum names; Clear resets only these, so run-time keys such as training categories
	/// keep their values.
	/// </summary>
	private readonly string[] _statsList;
	public PlayerStats()
	{
		_statsList = System.Enum.GetNames(typeof(Field));
		_stats = new Dictionary<string, int>(_statsList.Length);

		foreach (string stat in _statsList)
		{
			_stats[stat] = 0;
		}
	}
	// strongly typed access
	public int this[Field key] 
    {
        // Throws if the name is absent; the constructor seeds every Field name and ParseFromJSON
        // only adds or overwrites, so each enum key exists.
        get { return _stats[key.ToString()]; }
        private set { _stats[key.ToString()] = value; }
    }
	
	// dynamic access by field as string
	public int this[string key] 
	{
		// Missing keys read as 0, so this[key]++ on a new key stores 1 and creates the entry.
		get { int val; return _stats.TryGetValue(key, out val) ? val : 0; }
		private set { _stats[key] = value; }
	}

	public void Clear()
	{
		foreach (string stat in _statsList)
		{
			_stats[stat] = 0;
		}
	}
	
	
	/// <summary>
	/// Merges rather than replaces: keys in the JSON overwrite or add entries, all others keep
	/// their current values, and a null object changes nothing.
	/// </summary>
	public void ParseFromJSON(BC_Json.JsonObject globalStats)
	{
		if ( globalStats != null)
		{
			foreach( var entry in globalStats )
			{
				_stats[entry.Key] = BC_Json.utils.ParseInt(entry.Value, 0);
			}
		}
	}
	
	public string ToJSON()
	{
		return BC_Json.op.Serialize(_stats);
	}
	
	public void UpdateMatchStats(Challenge challenge)
	{
		ChallengeMatchResults results = challenge.CurrentResults;
		// Both branches count the match, but only a non-tutorial match can send the FTE, which
		// fires when the count is exactly 2, e.g. a tutorial match makes it 1 and a following
		// arena match makes it 2.
		if ( !challenge.CategoryId.StartsWith("TUTORIAL")) {
			this[Field.totalMatchArena]++;
			if ( this[Field.totalMatchArena] == 2 ) {
				Analytics.SendFTE("FightMatchCareer");
			}
		}
		else
			this[Field.totalMatchArena]++;
		
		// Reads the count from the registered PlayerData's Stats rather than from this object.
		TapjoyUnity.Tapjoy.TrackEvent( "TotalMatch", (long)Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalMatchArena] );
		
		
		if ( results.skip1 ) {
			this[Field.totalFightSkip1]++;
			if ( this[Field.totalFightSkip1] == 1 ) {
				Analytics.SendFTE("FightFirstSkip");
			}
		}
		
		if ( results.skip2 ) {
			this[Field.totalFightSkip2]++;
			if ( this[Field.totalFightSkip2] == 1 ) {
				Analytics.SendFTE("FightSecondSkip");
			}
		}
		
		if ( results.useSponsored ) {
			this[Field.totalSponsoredEquip]++;
			if ( this[Field.totalSponsoredEquip] == 1 ) {
				Analytics.SendFTE("FightEquipBuySponsored");
			}
		}

		// A winner value of 0 counts as a win for this player and any other value as a loss; a KO
		// is tallied within whichever side applies.
		if ( results.winner == 0 )
		{
			this[Field.totalWins]++;
			if ( results.ko ) 
				this[Field.totalWinsKO]++;
			this[Field.totalArenaWins]++;
		}
		else
		{
			this[Field.totalLosses]++;
			if ( results.ko ) 
				this[Field.totalLossesKO]++;
		}

		// Adds one per round result, e.g. a fight with 3 entries in roundResults adds 3.
		this[Field.totalRounds] += results.roundResults.Count;
	}
	
	public void UpdateBettingStats(BetActivity betActivity)
	{
		if ( betActivity != null )
		{
			this[Field.totalBetting]++;
			if ( this[Field.totalBetting] == 2) {
				Analytics.SendFTE("BetBuy");
			}
			
			// Only a positive gain counts as a betting win; zero or negative gains are counted as
			// bets only.
			if ( betActivity.gain > 0 ) {
				this[Field.totalBettingWins]++;
			}
			
			if ( betActivity.matchSkip ) {
				this[Field.totalBetSkipped]++;
				if ( this[Field.totalBetSkipped] == 1) {
					Analytics.SendFTE("BetFightSkip");
				}
			}
		}
	}
	
	public void IncrementBelts(Character character, string beltID)
	{
		this[Field.totalBelts]++;
		// Any weight other than LIGHT or MIDDLE is tallied as HEAVY, and a belt ID ending in
		// neither GOLD nor SILVER is tallied as bronze; totalBelts rises on every call.
		if ( character.Weight == "LIGHT" ) {
			if ( beltID.EndsWith("GOLD") ) {
				this[Field.totalGoldLIGHT]++;
			} else if ( beltID.EndsWith("SILVER") ) {
				this[Field.totalSilverLIGHT]++;
			} else {
				this[Field.totalBronzeLIGHT]++;
			}
			
		} else if ( character.Weight == "MIDDLE" ) {
			if ( beltID.EndsWith("GOLD") ) {
				this[Field.totalGoldMIDDLE]++;
			} else if ( beltID.EndsWith("SILVER") ) {
				this[Field.totalSilverMIDDLE]++;
			} else {
				this[Field.totalBronzeMIDDLE]++;
			}
		} else {
			if ( beltID.EndsWith("GOLD") ) {
				this[Field.totalGoldHEAVY]++;
			} else if ( beltID.EndsWith("SILVER") ) {
				this[Field.totalSilverHEAVY]++;
			} else {
				this[Field.totalBronzeHEAVY]++;
			}
		}
	}
	
	public void IncrementUpgrade()
	{
		this[Field.totalVisualUpgrade]++;
		if ( this[Field.totalVisualUpgrade] == 1 ) {
			Analytics.SendFTE("BoxerEquipUpgrade");
		}
	}
	
	public void IncrementTrainings(string categoryId)
	{
		this[ Field.totalTrainings ]++;
		// Also counts under a key named by the category itself, created at 1 on first use through
		// the string indexer.
		this[ categoryId ]++;
		
		
		TapjoyUnity.Tapjoy.TrackEvent( "TotalTraining", (long)Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalTrainings] );
	}
	
	public void UpdateEarnings( VirtualCurrency.Credits credits) 
	{
		this[Field.totalCoins] += credits.coins;
		this[Field.totalGems] += credits.gems;
	}
	
	public void UpdateSpent( VirtualCurrency.Credits credits) 
	{
		this[Field.totalSpentCoins] += credits.coins;
		this[Field.totalSpentGems] += credits.gems;
	}
	
	public void UpdateEarnings(int coins, int gems)
	{
		this[Field.totalCoins] += coins;
		this[Field.totalGems] += gems;
	}
	
	public void UpdateBaseMarketBuy(string cat)
	{
		this[Field.totalMarketBaseBuy]++;
		if ( this[Field.totalMarketBaseBuy] == 1 ) {
			 Analytics.SendFTE("MarketBuyLocal");
		}
		UpdateBoxerCat(cat);
	}
	
	public void UpdateWorldMarketBuy(string cat)
	{
		this[Field.totalMarketWorldBuy]++;
		if ( this[Field.totalMarketWorldBuy] == 1 ) {
			 Analytics.SendFTE("MarketBuyWorld");
		}
		UpdateBoxerCat(cat);
	}
	
	public int GetBoughtBoxers(string cat)
	{
		// Any category other than LIGHT or MIDDLE reads the HEAVY counter, matching how
		// UpdateBoxerCat files unknown categories.
		if ( cat == "LIGHT" ) 
			return this[Field.totalBoxerLIGHT];
		else if ( cat == "MIDDLE" ) 
			return this[Field.totalBoxerMIDDLE];
		else
			return this[Field.totalBoxerHEAVY];
	}
	
	public int GetTotalBoxerBought()
	{
		return this[Field.totalBoxerLIGHT] + this[Field.totalBoxerMIDDLE] + this[Field.totalBoxerHEAVY];
	}
	
	public void UpdateBoxerCat(string cat)
	{
		if ( cat == "LIGHT" ) 
			this[Field.totalBoxerLIGHT]++;
		else if ( cat == "MIDDLE" ) 
			this[Field.totalBoxerMIDDLE]++;
		else
			this[Field.totalBoxerHEAVY]++;
	}
	
	public void UpdateItemsBought(ShopProductProxy proxy)
	{
		// Only Instant energy, Instant training and Consumable items are counted; any other type
		// or Instant class leaves all counters unchanged.
		if ( proxy.Details.type == ShopItemType.Instant ) {
			if ( proxy.Details.itemClass == ShopItemClass.InstantEnergy ) {
				if ( proxy.Details.sponsored) {
					this[Field.totalSponsoredEnergy]++;
					if ( this[Field.totalSponsoredEnergy] == 1 ) {
						Analytics.SendFTE("EnergyBuySponsored");
					}
				} else {
					this[Field.totalEnergyPacks]++;
					if ( this[Field.totalEnergyPacks] == 1 ) {
						Analytics.SendFTE("EnergyBuy");
					}
				}
			} else if ( proxy.Details.itemClass == ShopItemClass.InstantTraining ) {
				this[Field.totalTrainingBoots]++;
				if ( this[Field.totalTrainingBoots] == 1 ) {
					Analytics.SendFTE("BoxerBuyBoost");
				}
			}
		} else
		if ( proxy.Details.type == ShopItemType.Consumable ) {
			this[Field.totalEquipFight]++;
			if ( this[Field.totalEquipFight] == 1 ) {
				Analytics.SendFTE("FightEquipBuy");
			}
		}
	}
	
	public void UpdateVisualBought(ShopProductProxy proxy, string from )
	{
		// Per-category counter keyed by the product's category string, created on first purchase.
		this[proxy.Category]++;
		
		// A purchase from "ShopMenu" counts as a shop buy; any other source counts as a boxer
		// equipment buy. Each path logs its own value event.
		if ( from == "ShopMenu" ) {
			this[Field.totalShopBuy]++;
		if ( this[Field.totalShopBuy] == 1 ) {
			Analytics.SendFTE("ShopBuy");
		}
			Analytics.SendValueEvent(Analytics.EventArea.GP, "SHOP", "Buy", proxy.Details.weight_category, proxy.Category, proxy.ID );
		} else {
			this[Field.totalEquipBuy]++;
			if ( this[Field.totalEquipBuy] == 1 ) {
				Analytics.SendFTE("BoxerEquipBuy");
			}
			Analytics.SendValueEvent(Analytics.EventArea.GP, "BOXER_EQUIP","ShopBuy", proxy.Details.weight_category, proxy.Category, proxy.ID );
		}
		
		// The tutorial is notified after the counters and events are updated.
		SingletonMonobehavior<Tutorial>.Instance.NotifyMenuAction();
	}
	
	public void IncrementCreditsPack()
	{
		this[Field.totalMoneyPacks]++;
		if ( this[Field.totalMoneyPacks] == 1 ) {
			Analytics.SendFTE("MoneyBuyReal");
		}
	}
	
	public void IncrementAdsCredits()
	{
		// Updates the registered PlayerData's Stats rather than this object.
		PlayerStats stats = Singleton<PlayerData>.Instance.Stats;
		stats[Field.totalSponsoredMoney]++;
		if ( stats[Field.totalSponsoredMoney] == 1 ) {
			Analytics.SendFTE("MoneyBuySponsored");
		}
	}
	
	public void IncrementCharacterSold()
	{
		this[Field.totalMarketSold]++;
		if ( this[Field.totalMarketSold] == 1 ) {
			Analytics.SendFTE("MarketSellRedeem");
		}
	}
	
	public void IncrementCharacterSell()
	{
		this[Field.totalMarketSell]++;
		if ( this[Field.totalMarketSell] == 1 ) {
			Analytics.SendFTE("MarketSell");
		}
	}
	
	public void IncrementInviteSent()
	{
		this[Field.totalInviteSent]++;
		if ( this[Field.totalInviteSent] == 1 ) {
			Analytics.SendFTE("FriendsInvite");
		}
	}
	
	public void SetCareerCompleted(string category)
	{
		// The flag is stored under a run-time key, e.g. "LIGHTCareerCompleted" for "LIGHT";
		// GetCareerCompleted reads 0 until this sets it to 1.
		string fieldName = category + "CareerCompleted";
		this._stats[fieldName] = 1;
	}
	
	
	public int GetTotalArenaWins()
	{
		return this[Field.totalArenaWins];
	}
	
	public int GetCareerCompleted(string category)
	{
		string fieldName = category + "CareerCompleted";
		return this[fieldName];
	}
	
	public int getTotalBelt(string type, string cat ) 
	{
		// type must be BELT_BRONZE, BELT_SILVER or BELT_GOLD and cat must match a Field suffix, or
		// the result is 0; e.g. ("BELT_GOLD", "MIDDLE") reads totalGoldMIDDLE.
		if ( type == "BELT_BRONZE" ) {
			string field = "totalBronze" + cat;
			return this[field];
		} else if ( type == "BELT_SILVER" ) {
			string field = "totalSilver" + cat;
			return this[field];
		} else if ( type == "BELT_GOLD" ) {
			string field = "totalGold" + cat;
			return this[field];
		}
		return 0;
	}
	
	/// <summary>
	/// Like the silver and gold versions below, any category other than LIGHT or MIDDLE reads the
	/// HEAVY counter.
	/// </summary>
	public int getTotalBronzeBelts(string category) 
	{
		if ( category == "LIGHT" ) 
			return this[Field.totalBronzeLIGHT];
		else if ( category == "MIDDLE" ) 
			return this[Field.totalBronzeMIDDLE];
		else
			return this[Field.totalBronzeHEAVY];
	}
	
	public int getTotalSilverBelts(string category) 
	{
		if ( category == "LIGHT" ) 
			return this[Field.totalSilverLIGHT];
		else if ( category == "MIDDLE" ) 
			return this[Field.totalSilverMIDDLE];
		else
			return this[Field.totalSilverHEAVY];
	}
	
	public int getTotalGoldBelts(string category) 
	{
		if ( category == "LIGHT" ) 
			return this[Field.totalGoldLIGHT];
		else if ( category == "MIDDLE" ) 
			return this[Field.totalGoldMIDDLE];
		else
			return this[Field.totalGoldHEAVY];
	}
	
	/// <summary>
	/// These overloads sum the three weight classes for one belt type.
	/// </summary>
	public int getTotalBronzeBelts() 
	{
		return this[Field.totalBronzeLIGHT] + this[Field.totalBronzeMIDDLE] + this[Field.totalBronzeHEAVY];
	}
	
	public int getTotalSilverBelts() 
	{
		return this[Field.totalSilverLIGHT] + this[Field.totalSilverMIDDLE] + this[Field.totalSilverHEAVY];
	}
	
	public int getTotalGoldBelts() 
	{
		return this[Field.totalGoldLIGHT] + this[Field.totalGoldMIDDLE] + this[Field.totalGoldHEAVY];
	}
}
