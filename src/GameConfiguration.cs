/*
 * Holds tuning values for betting, the market, ads, energy, training hints, tournaments and slot
 * odds, filled from a key-value CSV descriptor. LoadDescriptor turns the text into a string
 * dictionary, and ParseFromDict copies each entry into its field, parsing numbers along the way.
 */
using System.Collections.Generic;

public class GameConfiguration
{
	public int coinsBucksRatio;
	public int bettingMinCoins;
	public int bettingMaxCoins;
	public VirtualCurrency.Credits bettingUnlock = VirtualCurrency.Zero;
	public int sellMinCoins;
	public int sellMaxCoins;
	public int marketplaceSellDuration;
	public int marketUnlockVictories;
	public int bettingUnlockVictories;
	public string arenaUnlockEvent;
	public int adsFirstTime;
	public int adsFrequency;
	public int energyRechargeRate;
	public int energyMax;
	public int trainingLockLevelDelta;
	public int hintTrainingLevelDelta;
	public float strongOpponentDelta;
	public int challengeEnergyCap;
	public int trainingEnergyCap;
	/// <summary>
	/// No key in ParseFromDict sets these two, so their initializers are the values in use.
	/// </summary>
	public int numMatchesBeforeFirstRate = 1;
	public int numMatchesBeforeRate = 2;
	public int tournamentPushFirst;
	public int tournamentPushSecond;
	public int hintSellMinLevel;
	public int hintSellMinCount;
	public int hintBuyBoxerCountBeforeShow;
	public float[] slotProbabilities;
	/// <summary>
	/// A format string with three placeholders; ParseFromDict replaces it only when the descriptor
	/// has an APPLINK key.
	/// </summary>
	public string applinkhost = "https://{0}/applinks/facebook/?referral={1}&platform={2}";
	public int bettingQuickSkipAds;

	public void LoadDescriptor(string data)
	{
		CSVImporter importer = new CSVImporter(data, false, false);
		var dict = importer.StringDict();

		ParseFromDict(dict);
	}

	/// <summary>
	/// Every key except APPLINK is required. A missing key throws KeyNotFoundException, and a
	/// malformed number throws from int.Parse or float.Parse, leaving the fields assigned before it
	/// already changed.
	/// </summary>
	private void ParseFromDict(Dictionary<string, string> importer)
	{
		bettingMinCoins			= int.Parse(importer["BETTING_MIN_BET"]);
		bettingMaxCoins			= int.Parse(importer["BETTING_MAX_BET"]);
		bettingUnlock.coins		= int.Parse(importer["BETTING_UNLOCK_COINS"]);
		bettingUnlock.gems		= int.Parse(importer["BETTING_UNLOCK_GEMS"]);
		marketplaceSellDuration	= int.Parse(importer["MARKETPLACE_WORLD_SECONDS"]);
		// MARKET_UNLOCK_EVENT and BETTING_UNLOCK_EVENT are parsed as counts into the victories
		// fields, while ARENA_UNLOCK_EVENT stays a string.
		marketUnlockVictories	= int.Parse(importer["MARKET_UNLOCK_EVENT"]);
		arenaUnlockEvent		= importer["ARENA_UNLOCK_EVENT"];
		bettingUnlockVictories	= int.Parse(importer["BETTING_UNLOCK_EVENT"]);
		sellMinCoins			= int.Parse(importer["SELL_MIN_COINS"]);
		sellMaxCoins			= int.Parse(importer["SELL_MAX_COINS"]);
		coinsBucksRatio			= int.Parse(importer["COINS_BUCKS_CONVERSION"]);
		adsFirstTime			= int.Parse(importer["INGAMEADSFIRST"]);
		adsFrequency			= int.Parse(importer["INGAMEADSFREQUENCY"]);
		energyRechargeRate		= int.Parse(importer["ENERGYRATE"]);
		energyMax				= int.Parse(importer["ENERGYMAX"]);
		trainingLockLevelDelta	= int.Parse(importer["TRAINING_LOCK_LEVEL_DELTA"]);
		hintTrainingLevelDelta	= int.Parse(importer["HINT_TRAINING_LEVEL_DELTA"]);
		strongOpponentDelta		= float.Parse(importer["STRONG_OPP_LEVEL_DELTA"]);
		challengeEnergyCap		= int.Parse(importer["CAP_COST_ENERGY_CHALLENGE"]);
		// The training cap has no key of its own and copies the challenge cap.
		trainingEnergyCap		= challengeEnergyCap;
		tournamentPushFirst		= int.Parse(importer["TOURNAMENT_PUSH_FIRST"]);
		tournamentPushSecond	= int.Parse(importer["TOURNAMENT_PUSH_SECOND"]);
		hintSellMinLevel		= int.Parse(importer["HINT_SELL_MIN_BOXER_LEVEL"]);
		hintSellMinCount		= int.Parse(importer["HINT_SELL_MIN_BOXER_COUNT"]);
		hintBuyBoxerCountBeforeShow = int.Parse(importer["HINT_BUY_BOXER_COUNT_TO_SHOW"]);

		// Slot probabilities are given as percentages and stored as fractions, so 25 becomes 0.25.
		slotProbabilities		= new float[4];
		slotProbabilities[0]	= float.Parse(importer["SLOT_1_PROB"]) * 0.01f;
		slotProbabilities[1]	= float.Parse(importer["SLOT_2_PROB"]) * 0.01f;
		slotProbabilities[2]	= float.Parse(importer["SLOT_3_PROB"]) * 0.01f;
		slotProbabilities[3]	= float.Parse(importer["SLOT_4_PROB"]) * 0.01f;

		if( importer.ContainsKey("APPLINK") )
		{
			applinkhost = importer["APPLINK"];
		}

		bettingQuickSkipAds		= int.Parse(importer["BETTING_QUICKSKIP_ADS"]);
	}
}
