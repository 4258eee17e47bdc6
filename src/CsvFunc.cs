using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Cell converters passed to the CSVImporter helpers and TableReader.</summary>
public static class CsvFunc
{
	/// <summary>Empty or unparsable cells give 0.</summary>
	public static int ParseInt(string s)
	{
		int v;
		int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
		return v;
	}

	public static string ParseString(string s)
	{
		return s;
	}
}

public static class TableReader<T>
{
	/// <summary>Every cell of every record, as table[row, column]; the first record sets the width.</summary>
	public static T[,] ReadTable(string csvText, Func<string, T> parse)
	{
		CsvHelper.CsvReader reader = new CsvHelper.CsvReader(csvText);
		List<string[]> rows = new List<string[]>();
		while (reader.ReadNextRecord())
			rows.Add(reader.CloneFields());
		T[,] table = new T[rows.Count, rows.Count > 0 ? rows[0].Length : 0];
		for (int x = 0; x < table.GetLength(0); x++)
			for (int y = 0; y < table.GetLength(1); y++)
				table[x, y] = parse(rows[x][y]);
		return table;
	}
}
