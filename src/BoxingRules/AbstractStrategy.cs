using System;

using UnityEngine;

namespace BoxingRules
{
    /// <summary>
    /// AbstractStrategy is the base class of all strategies.
    /// 
    /// It's responsible for loading and processing csvs.
    /// </summary>
    public class AbstractStrategy
    {
        /// <summary>
        /// Stats of this decision, to be decided on by decision's children
        /// </summary>
        DerivateStat[] stats;

        /// <summary>
        /// Is this strategy available? Useful for special strategies that change stats permanently.
        /// Ex: Eye Injury
        /// </summary>
        bool available;
        
        public AbstractStrategy()
        {
            available = true;
        }

        /// <summary>
        /// Parses CSV data and turns it into formulas
        /// </summary>
        /// <param name="data">The CSV data</param>
        public void LoadStats(string data)
        {
            // The first header is the key column; each later header names one stat whose formula
            // shares its position.
            CsvHelper.CsvReader reader = new CsvHelper.CsvReader(data);

            // Load all formulas
            string[] headers;
            Formula<int>[] formulas = TabularFormula.LoadFormulas(reader, out headers);

            // Convert to DerivateStats
            var key = headers[0].ToLower();
            stats = new DerivateStat[formulas.Length];
            // Loops over the headers minus the key, so header s+1 pairs with formula s. With
            // headers "Key,Power,Speed" this builds two stats, Power from formulas[0] and Speed
            // from formulas[1].
            for (var s = 0; s<headers.Length - 1; s++) // This index is for the stats (skipping the key)
            {
                stats[s] = new DerivateStat(headers[s + 1], key, formulas[s]);
            }
        }

        /// <summary>
        /// Returns the derivate stat that has given name
        /// </summary>
        /// <param name="stat">Stat name</param>
        /// <returns>The stat. Null if not found</returns>
        public DerivateStat GetStat(string stat)
        {
            // Name comparison is exact and case sensitive. Only the key is lowercased, stat names
            // keep their CSV casing.
            return Array.Find(stats, obj=>obj.name == stat);
        }

        /// <summary>
        /// Returns the value for the given stat name
        /// </summary>
        /// <param name="stat">Stat name</param>
        /// <param name="fighter">The fighter to check this stat</param>
        /// <returns>Value after the formula is applied</returns>
        public int GetStatValue(string stat, Fighter fighter)
        {
            // GetStat returns null for an unknown name, so the value call below throws in that
            // case.
            var derivateStat = GetStat(stat);
            return derivateStat.value(fighter);
        }

        public bool IsAvailable {
            get { return available; }
            set { available = value; }
        }
    }
}
