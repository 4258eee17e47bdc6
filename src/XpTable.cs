using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Named XP charts loaded from CSV columns. Each column is one chart, and each row adds one level
/// value.
/// </summary>
public class XpTable
{
    private Dictionary<string, XpChart> _xpCharts;

    public XpTable()
    {
        _xpCharts = new Dictionary<string, XpChart>();
    }

    /// <summary>
    /// Loads the xp table from a csv file.
    /// Each collum corresponds wiith a xp table. The columns names define
    /// The chart name (and thus the file to read the xp from)
    /// The first row is used to initialize the name of the charts. The other cells will contain the XpLevel keys
    /// </summary>
    /// <param name="data">Data.</param>
    public void LoadXpTable(string data)
    {
        _xpCharts.Clear();
        ParseXpCharts(data);
    }
    
    /// <summary>
    /// Skips column 0 and does not clear the existing charts, so the level table is added to the XP
    /// table. A repeated column name throws.
    /// </summary>
    public void LoadLevelTable(string data)
    {
        ParseXpCharts(data, 1, false);
    }
    
    /// <summary>
    /// Throws KeyNotFoundException for an unknown name.
    /// </summary>
    public XpChart GetChart(string name)
    {
        return _xpCharts[name];
    }

    void ParseXpCharts(string fileData, int startCol = 0, bool zeroBased = true)
    {
        // Each row is a XpLevel object

        CSVImporter importer = new CSVImporter(fileData, true, true);

        string[] headers = importer.Headers;
        XpChart[] charts = new XpChart[headers.Length];
        for (int i = startCol; i < headers.Length; ++i)
        {
            charts[i] = new XpChart(headers[i], 50, zeroBased);
        }

        while (importer.MoveNext())
        {
            string[] fields = importer.Fields;
            for (int i = startCol; i < headers.Length; ++i)
            {
                // Every cell must parse as an int. An empty or non-numeric cell throws here.
                charts[i].AddLevel(Convert.ToInt32(fields[i]));
            }
        }

        for (int i = startCol; i < headers.Length; ++i)
            _xpCharts.Add(charts[i].name, charts[i]);
    }
}
