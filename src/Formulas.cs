/*
 * Level-indexed lookup tables used as formulas. Formula1d and TabularFormula store one value per
 * index and clamp out-of-range indices to the ends. Their LoadFormulas methods read a CSV whose
 * first column is the index and turn each remaining column into a table, one row per index.
 * TabularFormula2d does the same lookup on a two-axis grid, and IntRange interpolates between two
 * ints.
 */
using System.Collections.Generic;
using CsvHelper;
using UnityEngine;

struct IntRange
{
	public int min;
	public int max;
	
	/// <summary>
	/// Mathf.Lerp clamps v to 0..1 and the result is floored: min 10, max 20 and v 0.55 give 15.
	/// </summary>
	public int Lerp(float v)
	{
		return Mathf.FloorToInt(Mathf.Lerp(min, max, v));
	}
}

public class Formula1d: Formula<float>
{
	private List<float> values;

	public Formula1d(int reserve)
	{
		values = new List<float>(reserve);
	}
	
	public Formula1d(float[] tableValues)
	{
		values = new List<float>(tableValues);	
	}
	
	// create a formula from CSVReader
	// the first column is the linspace
	public static Formula1d[] LoadFormulas(CsvReader reader, out string[] headers)
	{
		// read the header row
		reader.ReadNextRecord();
		
		// save the header
		headers = reader.CloneFields();
		
		// create one formula per column, each reserving 50 entries
		Formula1d[] world = new Formula1d[reader.FieldCount - 1];
		// Column 0 is the index and is skipped, so a header of four columns makes three formulas.
		for(int i = 1; i < reader.FieldCount; ++i)
			world[i - 1] = new Formula1d(50);
		
		// Row order sets the index: the nth data row becomes entry n-1, and the first column's
		// values are never read.
		while(reader.ReadNextRecord())
		{
			for(int i = 1; i < reader.FieldCount; ++i)
				world[i - 1].AddValue(float.Parse(reader.Fields[i]));
		}
		
		return world;
	}

	public float eval(int val)
	{
		// Clamping makes eval(-3) read entry 0 and eval(9) read the last entry of a five-entry
		// table; an empty table throws.
		val = Mathf.Clamp(val, 0, values.Count - 1);
		return values[val];
	}
	
	public float lerp(int v1, int v2, float p)
	{
		// Interpolates the clamped indices, not the table values: v1 2, v2 6 and p 0.5 on five
		// entries give Lerp(2, 4, 0.5) = 3.
		float r1 = Mathf.Clamp(v1, 0, values.Count - 1);
		float r2 = Mathf.Clamp(v2, 0, values.Count - 1);
		
		return Mathf.Lerp(r1, r2, p);
	}

	public void SetValues(float[] tableValues)
	{
		values.Clear();
		values.AddRange(tableValues);
	}
	
	public void AddValue(float value)
	{
		values.Add(value);
	}
	
	public int NumValues { get { return values.Count; } }
}

public class TabularFormula: Formula<int>
{
	private List<int> values;
	
	public TabularFormula(int reserve)
	{
		values = new List<int>(reserve);
	}
	
	public TabularFormula(int[] tableValues)
	{
		values = new List<int>(tableValues);	
	}
	
	// create a formula from CSVReader
	// the first column is the linspace
	public static TabularFormula[] LoadFormulas(CsvReader reader, out string[] headers)
	{
		// read the header row
		reader.ReadNextRecord();
		
		// save the header
		headers = reader.CloneFields();
		
		// create one formula per column, each reserving 50 entries
		TabularFormula[] world = new TabularFormula[reader.FieldCount - 1];
		for(int i = 1; i < reader.FieldCount; ++i)
			world[i - 1] = new TabularFormula(50);
		
		while(reader.ReadNextRecord())
		{
			for(int i = 1; i < reader.FieldCount; ++i)
				world[i - 1].AddValue(int.Parse(reader.Fields[i]));
		}
		
		return world;
	}

	public int eval(int val)
	{
		val = Mathf.Clamp(val, 0, values.Count - 1);
		return values[val];
	}
	
	public float lerp(int v1, int v2, float p)
	{
		int r1 = Mathf.Clamp(v1, 0, values.Count - 1);
		int r2 = Mathf.Clamp(v2, 0, values.Count - 1);
		
		return Mathf.Lerp(r1, r2, p);
	}
	
	public void SetValues(int[] tableValues)
	{
		values.Clear();
		values.AddRange(tableValues);
	}
	
	public void AddValue(int value)
	{
		values.Add(value);
	}
	
	public int NumValues { get { return values.Count; } }
}

public class TabularFormula2d : Formula2d
{
    private int[,] values;

    public TabularFormula2d(int[,] tableValues = null)
    {
        values = tableValues;
    }

    public void SetValues(int[,] tableValues)
    {
        values = tableValues;
    }

    public int eval(int x, int y)
    {
        // Dimension 0 is x and dimension 1 is y; the table must be set through the constructor or
        // SetValues before eval.
        x = Mathf.Clamp(x, 0, values.GetLength(0) - 1);
        y = Mathf.Clamp(y, 0, values.GetLength(1) - 1);

        return values[x, y];
    }
}
