/*
 * Holds the player's game state as a singleton: currency, inventory, profile, stats, scores,
 * feature locks, tutorial progress, trophies, gym slots and power, tier and bought offers.
 * Syncronize builds a server request whose completion feeds UpdateFromServerData, which replaces
 * each part from JSON and marks the data loaded. Local data goes to player prefs under a per-user
 * key. A separate tally sorts per-character belts by weight class into bronze, silver and gold
 * counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class BeltStats {
    public struct BeltsAchieved {
        public int totalBronzeBelts;
        public int totalSilverBelts;
        public int totalGoldBelts;

        /// <summary>
        /// A character with all three belts, counted through UpdateCount, adds 3 here, one per
        /// tier.
        /// </summary>
        public int totalBelts { get { return totalBronzeBelts + totalSilverBelts + totalGoldBelts; } }

        public void Clear() {
            totalBronzeBelts = 0;
            totalSilverBelts = 0;
            totalGoldBelts = 0;
        }

        // Count belts already obtained for this character.
        public void   UpdateCount(Character character) {
            // Cumulative: a character holding two belts adds one bronze and one silver. Running
            // this over every character rebuilds the totals from scratch. Counts outside 1 to 3
            // add nothing.
            if (character.career.belts.Count == 3)
            {
                totalGoldBelts++;
                totalSilverBelts++;
                totalBronzeBelts++;
            }
            else if (character.career.belts.Count == 2)
            {
                totalSilverBelts++;
                totalBronzeBelts++;
            }
            else if (character.career.belts.Count == 1)
            {
                totalBronzeBelts++;
            }
        }

        /// <summary>
        /// Adds only the tier matching the current belt count, so a character that just reached two
        /// belts adds one silver. Call it after a new belt is added, not for belts already counted.
        /// </summary>
        public void    IncrementBelts(Character character) {
            if (character.career.belts.Count == 1)
            {
                totalBronzeBelts++;
            }
            else if (character.career.belts.Count == 2)
            {
                totalSilverBelts++;
            }
            else if (character.career.belts.Count == 3)
            {
                totalGoldBelts++;
            }
        }
    }

    public BeltsAchieved fly;
	public BeltsAchieved light;
	public BeltsAchieved heavy;

	public void  Clear() {
		fly.Clear();
		light.Clear();
		heavy.Clear();
	}

    public int TotalBronzeBelts { get { return fly.totalBronzeBelts + light.totalBronzeBelts + heavy.totalBronzeBelts; } }
    public int TotalSilverBelts { get { return fly.totalSilverBelts + light.totalSilverBelts + heavy.totalSilverBelts; } }
    public int TotalGoldBelts { get { return fly.totalGoldBelts + light.totalGoldBelts + heavy.totalGoldBelts; } }

    /// <summary>
    /// Weight "LIGHT" goes to fly, "MIDDLE" to light and "HEAVY" to heavy. Any other weight is not
    /// counted.
    /// </summary>
    public void CountBelts(Character character) {
        if (character.Weight == "LIGHT") {
            fly.UpdateCount(character);
        } else if (character.Weight == "MIDDLE") {
            light.UpdateCount(character);
        } else if (character.Weight == "HEAVY") {
            heavy.UpdateCount(character);
        }
    }

    public void UpdateBelts(Character character) {
        if (character.Weight == "LIGHT") {
            fly.IncrementBelts(character);
        } else if (character.Weight == "MIDDLE") {
            light.IncrementBelts(character);
        } else if (character.Weight == "HEAVY") {
            heavy.IncrementBelts(character);
        }
    }
}
public class PlayerData : Singleton<PlayerData>
{
	public const int  PLAYER_RANGE_SIZE = 5;
	public const int LEVELUP_XP = 1;

	private VirtualCredits	   _credits;
	private Inventory          _inventory;
	private UserProfile        _player;
    private PlayerStats        _stats;
	private UserScores		   _scores;
	private LockedFeatures     _features;
	private TutorialStatus	   _tutorialStatus;
	private Dictionary<string, int> _trophies;
	private int				   _availableSlots;
	private GymPower		   _gymPower;
	private string			   _tier;
	private DataObject		   _localData;

	// List of offers bought by the player. Offers will not be shown again
	private List<string>	   _offers;

    bool     _loaded;
    public   PlayerData() {
		_localData = new DataObject();
		_credits = new VirtualCredits(100, 2);
		_inventory = new Inventory();
		_player = new UserProfile();
		_stats = new PlayerStats();
		_scores = new UserScores(4);	// Num decimals
		_features = new LockedFeatures();
		_tutorialStatus = new TutorialStatus(_localData);
		_trophies = new Dictionary<string, int>();
		_gymPower = new GymPower();
 		_offers = new List<string>();

        _availableSlots = 0;
		_tier = null;
        _loaded = false;
    }

	/// <summary>
	/// Parts are cleared in place, not recreated, so objects already handed out through the
	/// properties stay the same instances. The user profile is kept, gym power returns to 1.0, and
	/// IsLoaded stays false until the next server update.
	/// </summary>
	public void ResetState() {
		_localData.Clear();
		_credits.Initialize(0, 0);
        _inventory.Clear();
		_stats.Clear();
		_scores.Clear();
		_features.Clear();
		_tutorialStatus.Reset();
		_trophies.Clear();
        _offers.Clear();

		_gymPower.current = 1.0f;

		_availableSlots = 0;
		_tier = null;
		_loaded = false;
	}

	public DataObject	LocalData {
		get {
			return _localData;
		}
	}

	// Access to virtual currency
	public VirtualCredits  Credits {
		get {
            return _credits;
        }
		set {
			_credits = value;
		}
	}

    // Access to inventory
    public Inventory    Inventory {
        get {
            return _inventory;
        }
    }

	public Dictionary<string, int>	Trophies {
		get {
			return _trophies;
		}
	}

	public UserScores		Scores {
		get {
			return _scores;
		}
	}


	// Access to main user profile data
	public UserProfile	Player {
		get {
			return _player;
		}
		set {
			_player = value;
		}
	}
		
	public PlayerStats   Stats {
		get {
			return _stats;
		}
	}

	// Access to locked features
	public LockedFeatures   Features {
		get {
			return _features;
		}
	}

	// Access to tutorial status
	public TutorialStatus   Tutorial {
		get {
			return _tutorialStatus;
		}
	}

	// The gym power condition
	public GymPower  gymPower {
		get {
			return _gymPower;
		}
	}

	// Return the current tournament tier of the player
	public string   CurrentTier {
		get {
			return _tier;
		}
		set {
			_tier = value;
		}
	}

	// Check if a offer has been bought before
	public bool  HasBougthOffer(string offerId) {
		return _offers.Contains(offerId);
	}

	// Add a single offer as bought
	public	void  RegisterBoughtOffer(string offerId) {
		// Duplicates are not checked. HasBougthOffer is a linear search of this list.
		_offers.Add(offerId);
	}

	// Return the total count of available gym slots
	public int  GymSlotCount {
		get {
			return _availableSlots;
		}
	}

	// Return the first slot with no boxer assigned
	public int FirstFreeSlot {
		get {
			return _availableSlots; 
		}
	}

	public bool IsFirstTournament() {
		// True only when the tournament count is exactly 1.
		return _stats[PlayerStats.Field.totalTournaments] == 1;
	}

    // Returns the [Loaded] state flag
    public bool IsLoaded {
		get { 
			return _loaded; 
		} 
	}   

	// Check if any feature should be unlocked.
	// Must be called after we have all the necessary information to make the decission
	public void CheckFeatureUnlocked() {
		// Only unlocks features and never locks them again. With marketUnlockVictories at 5, a
		// player with 5 or more arena wins gets the market.
		int totalWins = Singleton<PlayerData>.Instance.Stats.GetTotalArenaWins();
		if (totalWins >= Singleton<GameDatabase>.Instance.Configuration.marketUnlockVictories)
		{
			_features.Unlock(GameFeature.MARKET);
		}
		if (totalWins >= Singleton<GameDatabase>.Instance.Configuration.bettingUnlockVictories)
		{
			_features.Unlock(GameFeature.BETTING);
		}
	}

    // Sync all the data with server
    public ChallengeCommand  Syncronize() {
		// The command is only built here. The caller must run it, and on completion the response
		// overwrites the local state.
		var command = new ChallengeCommand(HttpVerb.Get, "/me/data");
		command.OnComplete +=(obj) => {
			UpdateFromServerData(obj.GetJsonObject());
		};
		return command;
    }

    // Update all the data with a json representation
    public void UpdateFromServerData(BC_Json.JsonObject jsonData) {
		// Missing keys fall back to 0 slots and 0 gym power, and the offers list is replaced by a
		// new list. _loaded turns true before trophies and missions are parsed.
		_inventory.LoadFromJSON(jsonData["inventory"]);
		_credits.ParseFromJSON(jsonData["balance"]);
		_scores.ParseFromJSON(jsonData["scores"]);
		_stats.ParseFromJSON(jsonData.GetObject("stats"));
		_tutorialStatus.ParseFromJSON(jsonData);
		_features.ParseFromJSON(jsonData["locks"]);
		_availableSlots = jsonData.ParseInt("gymSlots", 0);
		_gymPower.current = jsonData.ParseFloat("gymPower", 0f);
		_tier = jsonData.ParseString("tier");
		_offers = jsonData.ParseStringList("offers");
		_loaded = true;
		jsonData.ParseDict("trophies", _trophies);
		Singleton<MissionManager>.Instance.ParseFromJSON(jsonData["missions"]);

	}

	// Unlock the next gym slot
	public void UnlockSlot(int maxSlots) {
		// The analytics event fires when the count before incrementing equals numFreeSlots. With 2
		// free slots, going from 2 to 3 sends it. With maxSlots at 3, further calls stay at 3 and
		// send nothing.
		if (_availableSlots == Singleton<GameDatabase>.Instance.BoxerSlotsConfig.numFreeSlots)
		{
			Analytics.SendFTE("BoxerSlotBuy");
		}
		_availableSlots ++;
		if (_availableSlots > maxSlots)
			_availableSlots = maxSlots;
	}

	// Update the trophies count with server responses
	public void UpdateTrophies(BC_Json.JsonObject jsonData) {
		// A key that is new or has a changed value is published as NewTrophy, and when several
		// qualify the last in iteration order remains. For example, stored {a:1} and received
		// {a:2, b:1} set a, then b. Keys missing from the response keep their stored values.
		string newDiscoveredTrophy = null;
		foreach (KeyValuePair<string, object> keyPair in jsonData) {
			int value = BC_Json.utils.ParseInt(keyPair.Value);
			int oldValue = 0;
			// First time this trophies appear
			if (_trophies.TryGetValue(keyPair.Key, out oldValue) == false) {
				newDiscoveredTrophy = keyPair.Key;
				GameEventsTrigger.NewTrophy = newDiscoveredTrophy;
			}
			else {
				if (value != oldValue) {
					newDiscoveredTrophy = keyPair.Key;
					GameEventsTrigger.NewTrophy = newDiscoveredTrophy;
				}
			}

			_trophies[keyPair.Key] = value;
		}
	}

	// Load any data from prefs needed for this profile
	public	void LoadLocalData() {
		// Without a valid player the prefs are not read, but the tutorial state is synced either
		// way.
		if (Player != null && Player.IsValid)
			_localData.LoadFromPref(GetLocalDataKey());

		_tutorialStatus.SyncState();
	}

	// Save and serialize all the information that should be maintained
	// without Internet connection
	public	void SaveLocalData() {
		if (Player != null && Player.IsValid) {
			_localData.SaveToPrefs(GetLocalDataKey());
		}
		// Flushes player prefs even when no player data was written.
		PlayerPrefs.Save();
	}

	string  GetLocalDataKey() {
		// Each user gets a separate prefs entry: user id 42 gives "WBC_42_local".
		return string.Format("WBC_{0}_local", Player.userID);
	}

}
