using System.Collections.Generic;

/// <summary>
/// Percent (or amount) table read from CSV rows "key,from,LIGHT,MIDDLE,HEAVY": a value holds from
/// its row's "from" (a level or a percentage) up to the next row of the same key, so the rows of a
/// key go in ascending order and the first one starts at 0.
/// </summary>
public class StepTable
{
	private List<string[]> rows = new List<string[]>();
	private Dictionary<string, int> columns = new Dictionary<string, int>();

	public void LoadDescriptor(string data)
	{
		rows.Clear();
		columns.Clear();
		CSVImporter importer = new CSVImporter(data, true, true);
		for (int i = 2; i < importer.Headers.Length; i++)
			columns[importer.Headers[i]] = i;

		while (importer.MoveNext())
			rows.Add((string[])importer.Fields.Clone());
	}

	/// <summary>
	/// Value of the column in the last row of key whose "from" is at most x. A null column takes
	/// the first value column. Throws when no row matches.
	/// </summary>
	protected int Get(string key, int x, string column)
	{
		string[] found = null;
		foreach (string[] row in rows)
		{
			if (row[0] == key && int.Parse(row[1]) <= x)
				found = row;
		}
		return int.Parse(found[column == null ? 2 : columns[column]]);
	}
}

/// <summary>
/// Fight item price multipliers (percent) by shop category, weight class and boxer level.
/// </summary>
public class ItemFightCostTable : StepTable
{
	public int GetCostMultiplier(string category, string weight, int level)
	{
		return Get(category, level, weight);
	}
}

/// <summary>
/// Quick-skip price multipliers (percent) by weight class and boxer level.
/// </summary>
public class QuickSkipCostTable : StepTable
{
	public int GetChallengeMultiplier(string weight, int level)
	{
		return Get("challenge", level, weight);
	}
}

/// <summary>
/// Share of the quick-skip price (percent) still to pay for the percentage of waiting time left.
/// Betting rows are the same for every weight class.
/// </summary>
public class QuickSkipReductionTable : StepTable
{
	public int GetChallengeReduction(string weight, int percentLeft)
	{
		return Get("challenge", percentLeft, weight);
	}

	public int GetHealingReduction(string weight, int percentLeft)
	{
		return Get("healing", percentLeft, weight);
	}

	public int GetBettingReduction(int percentLeft)
	{
		return Get("betting", percentLeft, null);
	}
}

/// <summary>
/// Injury healing: gem cost by severity (minor, average, severe), weight class and boxer level,
/// and the seconds a rewarded ad takes off the recovery (rows "ads.severity").
/// </summary>
public class InjuriesCost : StepTable
{
	public int GetHealCost(string weight, string severity, int level)
	{
		return Get(severity, level, weight);
	}

	public int GetQuickSkip(string weight, string severity)
	{
		return Get("ads." + severity, 0, weight);
	}
}
