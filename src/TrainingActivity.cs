/*
 * Holds one training or minigame definition read from a CSV row. Its id is the weight category and
 * activity_id joined with an underscore, the same form MakeTrainingId builds, so lookups by weight
 * and id match. Energy, money cost and stat gains are stored as base values and scaled at query
 * time by percentage multipliers that TrainingMultipliers picks from a character's weight and
 * training level. Energy is also capped by configuration.
 */
using System.Collections.Generic;
using BC_Json;

public class TrainingActivity : BaseItem, CSVImport
{
	public string activity_id;
	public string icon;
	public int duration = 0;
	public int min_level = 0;
	public string category;
	public string weight_category;
	public bool minigame = false;
	public SortedList<string, int> gains;
	/// <summary>
	/// Bit i is set when gains has an entry for stat index i; for example, gains for stats 0 and 2
	/// give a mask of 5.
	/// </summary>
	public int gainMask;
	public MiniGameParameters miniParams;

	VirtualCurrency.Credits moneyCost;
	int energyCost = 0;
	VirtualCurrency.Credits quick;
	/// <summary>
	/// Number read from the quickskipads column; only non-minigame rows or ParseMiniParams set it.
	/// </summary>
	private int quickSkipAds = 0;
	
	/// <summary>
	/// Puts the weight first, so id "a" with weight "w" gives "w_a".
	/// </summary>
	public static string MakeTrainingId(string id, string weight)
	{
		return weight + "_" + id;
	}

	public TrainingActivity Clone()
	{
		TrainingActivity clone = new TrainingActivity();
		clone.id = id;
		clone.icon = icon;
		clone.activity_id = activity_id;
		clone.category = category;
		clone.duration = duration;
		clone.min_level = min_level;
		clone.weight_category = weight_category;
		clone.minigame = minigame;
		// Only the gains reference is copied, so the clone and the original share the same gains
		// list.
		clone.gains = gains;
		clone.quick = quick;
		clone.gainMask = gainMask;
		clone.moneyCost = moneyCost;
		clone.energyCost = energyCost;
        clone.miniParams = miniParams;
		clone.quickSkipAds = quickSkipAds;

		return clone;
	}

	public void ParseBasicParams(CSVImporter importer)
	{
		activity_id = importer.GetString ("id");
		weight_category = importer.GetString ("weight_category");
		category = importer.GetString ("category");
		icon = importer.GetString ("icon");
		minigame = importer.TryGetBool("minigame");
		
		// Must match MakeTrainingId so TrainingDB can find minigame rows by weight and id.
		id = weight_category + "_" + activity_id;
	}
	
	public void ParseTrainingParams(CSVImporter importer)
	{
		duration = importer.GetInt ("duration", 0);
		min_level = importer.GetInt ("min_level", 0);
		gains = importer.GetSortedList<int>("gains", CsvFunc.ParseInt );
		
		moneyCost.coins = importer.GetInt ("costs.coins", 0);
		moneyCost.gems = importer.GetInt ("costs.gems", 0);
		energyCost = importer.GetInt("costs.energy", 0);
		
		quick.coins = importer.GetInt ("quick.coins", 0);
		quick.gems = importer.GetInt ("quick.gems", 0);

		// quick skip through ads available for trainings
		if (!minigame)
		{
			quickSkipAds = importer.GetInt("quickskipads", 0);
		}

		for (int i = 0; i < CharacterAttributes.numStats; i++)
		{
			if (gains.ContainsKey(CharacterAttributes.stats[i]))
			{
				// The & 0x1F keeps the shift amount between 0 and 31.
				gainMask |= 1 << (i & 0x1F);
			}
		}
	}

	public void ParseMiniParams(CSVImporter importer)
	{
		miniParams = new MiniGameParameters();
		miniParams.FromCSV(importer);
		quickSkipAds = importer.GetInt("quickskipads", 0);
	}

	public void FromCSV(CSVImporter importer)
	{
		ParseBasicParams(importer);
		ParseTrainingParams(importer);
	}

	public bool IsFree
	{
		get { return moneyCost.IsZero; }
	}

	public bool HasPrice
	{
		get { return moneyCost.NotZero; }
	}

	public int GetEnergyCost(Character character)
	{
		int multiplier = Singleton<GameDatabase>.Instance.TrainingMultipliers.GetEnergyMultiplier(character.Weight, character.trainingLevel);
		return GetEnergyCost(multiplier);
	}

	public VirtualCurrency.Credits GetCost(Character character)
	{
		int multiplier = Singleton<GameDatabase>.Instance.TrainingMultipliers.GetCostMultiplier(character.Weight, character.trainingLevel);
		return GetCost(multiplier);
	}

	public int GetEnergyCost(int multiplier)
	{
		// Integer percentage scaling truncates: base 20 at multiplier 150 gives 30, and base 7 at
		// 150 gives 10. The result is then limited to the configured trainingEnergyCap.
		int result = energyCost * multiplier / 100;
		if (result > Singleton<GameDatabase>.Instance.Configuration.trainingEnergyCap)
		{
			result = Singleton<GameDatabase>.Instance.Configuration.trainingEnergyCap;
		}

		return result;
	}

	private VirtualCurrency.Credits GetCost(int multiplier)
	{
		// Coins and gems are scaled and truncated separately, so 250 coins at multiplier 120
		// become 300.
		return new VirtualCurrency.Credits(moneyCost.coins * multiplier / 100, moneyCost.gems * multiplier / 100);
	}

	public VirtualCurrency.Credits QuickCost { get { return quick;} }

	public int QuickSkipAds { get { return quickSkipAds; } }

	public static int GetGainValue(int baseGain, int boost)
	{
		// The boost is a percentage added on top of the base, so 40 with a boost of 25 gives 50.
		return baseGain * (100 + boost) / 100;
	}

	/// <summary>
	/// Projects the XP the character's stats would accept from this activity. For each nonzero gain
	/// it applies the gain multiplier, then the character's boost for this activity, then for
	/// minigames the perfectMultiplier as a further percentage. Each stat's TryEarnXp result is
	/// summed. For example, gain 40 at multiplier 150 is 60, a 20 boost makes 72, and a
	/// perfectMultiplier of 50 makes 108.
	/// </summary>
	public int GetTotalTrainingLevelGain(Character boxer)
	{
		int result = 0;
		int multiplier = Singleton<GameDatabase>.Instance.TrainingMultipliers.GetGainMultiplier(boxer.Weight, boxer.trainingLevel);

		TrainingBoost boost = boxer.GetTrainingBoost(id);

		foreach(KeyValuePair<string, int> gain in gains)
		{
			if (gain.Value == 0)
				continue;

			string stat = gain.Key;
			int possibleGain = gain.Value * multiplier / 100;
			int boostGain = boost == null ? 0 : boost.GetBoost(stat);
			possibleGain = TrainingActivity.GetGainValue(possibleGain, boostGain);

			if (miniParams != null)
			{
				possibleGain = TrainingActivity.GetGainValue(possibleGain, miniParams.perfectMultiplier);
			}

			result += boxer.GetStat(stat).TryEarnXp(possibleGain);
		}

		return result;
	}
}
