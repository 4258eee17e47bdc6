/*
 * Loads per-weight multiplier rows from CSV text and answers lookups by weight and level.
 * LoadDescriptor must run before any getter. It makes one list per header prefix, then adds one
 * gain/cost/energy/boost entry to every list for each data row, so level is the zero-based data
 * row index.
 */
using System.Collections.Generic;

public class CostMultipliersTable{

	public CostMultipliersTable()
	{
		mTable = new Dictionary<string, List<Multiplier>>(5);
	}

	/// <summary>
	/// An unknown weight throws KeyNotFoundException, and a level beyond the loaded rows throws
	/// ArgumentOutOfRangeException; the other three getters behave the same way.
	/// </summary>
	public int GetGainMultiplier(string weight, int level)
	{
		return mTable[weight][level].gain;
	}

	public int GetCostMultiplier(string weight, int level)
	{
		return mTable[weight][level].cost;
	}

	public int GetEnergyMultiplier(string weight, int level)
	{
		return mTable[weight][level].energy;
	}

	public int GetBoostMultiplier(string weight, int level)
	{
		return mTable[weight][level].boost;
	}

	public void LoadDescriptor(string data)
	{
		mTable.Clear();
		CSVImporter loader = new CSVImporter(data, true, true);
		string[] headers = loader.Headers;
		
		// Headers are "<weight>.<kind>" with kind gain, cost, energy or boost; the key is the text
		// before the first dot, e.g. "LIGHT.gain" gives "LIGHT".
		foreach (string header in headers)
		{
			string key = header.Split('.')[0];
			if (!mTable.ContainsKey(key))
				mTable.Add(key, new List<Multiplier>(60));
		}

		// Reusing one struct variable is fine, since Add stores a copy of it.
		Multiplier mult;

		while(loader.MoveNext())
		{
			foreach (KeyValuePair<string, List<Multiplier>> lp in mTable)
			{
				mult.gain = loader.GetInt(lp.Key + ".gain", 0);
				mult.cost = loader.GetInt(lp.Key + ".cost", 0);
				mult.energy = loader.GetInt(lp.Key + ".energy", 0);
				mult.boost = loader.GetInt(lp.Key + ".boost", 0);
				lp.Value.Add(mult);
			}
		}
	}

	private struct Multiplier{
		public int gain;
		public int cost;
		public int energy;
		public int boost;
	}

	private Dictionary<string, List<Multiplier>> mTable;
	
}
