using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Row cursor over a CSV table. Columns are read by index, or by header name; a missing name
/// throws in Get*, while TryGet* give null/0/false. Empty or unparsable cells give the default.
/// </summary>
public class CSVImporter
{
	Dictionary<string, int> columns = new Dictionary<string, int>();

	public CsvHelper.CsvReader Reader { get; private set; }
	public string[] Headers { get; private set; }
	public string[] Fields { get { return Reader.Fields; } }

	/// <summary>
	/// hasHeader: the first row names the columns (false: every row is data, read by index only, as
	/// GameConfiguration, StrategyAI and the movement tables do). friendlyRow: the row after it is a
	/// human-readable label row and is skipped (false for TournamentTiers, ToastMessages, ScoreSystem).
	/// A repeated header name is found by name at its first column. (QTEData's (true,false) with reads
	/// by name is never called.)
	/// </summary>
	public CSVImporter(string data, bool friendlyRow = true, bool hasHeader = true)
	{
		Reader = new CsvHelper.CsvReader(data);
		Headers = hasHeader && Reader.ReadNextRecord() ? Reader.CloneFields() : new string[0];
		for (int i = 0; i < Headers.Length; i++)
			columns.TryAdd(Headers[i], i);
		if (friendlyRow)
			Reader.ReadNextRecord();
	}

	public bool MoveNext()
	{
		return Reader.ReadNextRecord();
	}

	public List<T> Parse<T>() where T : CSVImport, new()
	{
		List<T> list = new List<T>();
		T item;
		while (ParseRow(out item))
			list.Add(item);
		return list;
	}

	public bool ParseRow<T>(out T item) where T : CSVImport, new()
	{
		item = default(T);
		if (!MoveNext())
			return false;
		item = new T();
		item.FromCSV(this);
		return true;
	}

	public T ParseRow<T>() where T : CSVImport, new()
	{
		T item;
		ParseRow(out item);
		return item;
	}

	public string GetString(int col)
	{
		string[] fields = Fields;
		return col < fields.Length ? fields[col] : "";
	}

	public int GetInt(int col, int def = 0)
	{
		int v;
		return int.TryParse(GetString(col), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
	}

	public float GetFloat(int col)
	{
		float v;
		float.TryParse(GetString(col), NumberStyles.Float, CultureInfo.InvariantCulture, out v);
		return v;
	}

	public bool GetBool(int col)
	{
		bool v;
		string s = GetString(col);
		return s == "1" || bool.TryParse(s, out v) && v;
	}

	public string GetString(string col) { return GetString(columns[col]); }
	public int GetInt(string col, int def = 0) { return GetInt(columns[col], def); }
	public float GetFloat(string col) { return GetFloat(columns[col]); }
	public bool GetBool(string col) { return GetBool(columns[col]); }

	public string TryGetString(string col)
	{
		int i;
		return columns.TryGetValue(col, out i) && GetString(i).Length > 0 ? GetString(i) : null;
	}

	public int TryGetInt(string col) { return columns.ContainsKey(col) ? GetInt(col) : 0; }
	public bool TryGetBool(string col) { return columns.ContainsKey(col) && GetBool(col); }
	public float TryGetFloat(string col) { return columns.ContainsKey(col) ? GetFloat(col) : 0f; }

	/// <summary>Empty cell: DateTime.MinValue; else DateTimeUtils.ParseDate ("dd/M/yyyy").</summary>
	public DateTime GetDate(string col)
	{
		string s = GetString(col);
		return s.Length == 0 ? DateTime.MinValue : DateTimeUtils.ParseDate(s);
	}

	/// <summary>Indices, in file order, of the columns whose header starts with prefix.</summary>
	public List<int> GetFields(string prefix)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < Headers.Length; i++)
			if (Headers[i].StartsWith(prefix, StringComparison.Ordinal))
				list.Add(i);
		return list;
	}

	public int[] GetIntArray(string prefix, int def)
	{
		return GetFields(prefix).Select(i => GetInt(i, def)).ToArray();
	}

	/// <summary>Columns "prefix.key" with a non-empty cell, by key.</summary>
	public Dictionary<string, T> GetDictionary<T>(string prefix, Func<string, T> parse)
	{
		Dictionary<string, T> dict = new Dictionary<string, T>();
		foreach (int i in GetFields(prefix + "."))
			if (GetString(i).Length > 0)
				dict[Headers[i].Substring(prefix.Length + 1)] = parse(GetString(i));
		return dict;
	}

	public SortedList<string, T> GetSortedList<T>(string prefix, Func<string, T> parse)
	{
		return new SortedList<string, T>(GetDictionary(prefix, parse));
	}

	/// <summary>Column 0 to column 1 of every remaining row.</summary>
	public Dictionary<string, string> StringDict()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		while (MoveNext())
			dict[GetString(0)] = GetString(1);
		return dict;
	}
}

/// <summary>
/// Header-less positional importer: every row is data, callers skip header rows with MoveNext.
/// </summary>
public class SimpleImporter : CSVImporter
{
	public SimpleImporter(string data) : base(data, false, false)
	{
	}
}
