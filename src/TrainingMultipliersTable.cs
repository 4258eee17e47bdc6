using System.Collections.Generic;

public class TrainingMultipliersTable{

	public TrainingMultipliersTable()
	{
		mTable = new Dictionary<string, List<Multiplier>>(5);
	}

	public int GetGainMultiplier(string weight, int level)
	{
		return mTable[weight][level].gain;
	}

	public int GetCostMultiplier(string weight, int level)
	{
		return mTable[weight][level].cost;
	}

	public void LoadDescriptor(string data)
	{
		mTable.Clear();
		CSVImporter loader = new CSVImporter(data, true, true);
		string[] headers = loader.Headers;
		
		// Headers come in pairs per weight class, gain then cost; the key is the text before the
		// first dot, e.g. "light.gain" gives "light".
		for(int i=0; i<headers.Length; i+=2)
		{
			mTable.Add(headers[i].Split('.')[0], new List<Multiplier>(60));
		}

		Multiplier mult;

		// Each CSV row adds one level to every weight class, so the level index is the zero-based
		// row number.
		while(loader.MoveNext())
		{
			foreach (KeyValuePair<string, List<Multiplier>> lp in mTable)
			{
				List<int> fieldsIdx = loader.GetFields(lp.Key);
				// Empty or unparsable cells fall back to 0.
				mult.gain = loader.GetInt(fieldsIdx[0], 0);
				mult.cost = loader.GetInt(fieldsIdx[1], 0);
				lp.Value.Add(mult);
			}
		}
	}

	private struct Multiplier{
		public int gain;
		public int cost;
	}

	private Dictionary<string, List<Multiplier>> mTable;
	
}
