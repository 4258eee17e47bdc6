/*
 * Loads boxing rules from text tables fetched through GameDatabase and answers move and stat
 * queries from them. CombatTables.Load fills the move lists, the initiative grid, the derived
 * stats and the strategies, which the choose, best, worst and GetDerivateStat methods then read,
 * so Load must run first. ScoreSystem parses three score rows, then hands the same importer on to
 * GymPowerTable, which reads the rows that follow. Lerp and GetInterpolatedValue turn a level plus
 * an XP fraction into a table value.
 */
using UnityEngine;
using System.Collections.Generic;
using System ;
using BoxingRules;

#region BoxingRules
namespace BoxingRules
{
	/// <summary>
	/// Three per-level formulas, one per weight class, indexed by the constants below.
	/// </summary>
	public class GymPowerTable
	{
		public const int LIGHT_IDX = 0;
	    public const int MIDDLE_IDX = 1;
	    public const int HEAVY_IDX = 2;
		
		Formula1d[] mFormulas;
		
		public GymPowerTable()
		{
			
		}
		
		/// <summary>
		/// Weight names must match exactly, in upper case; any other string yields 0. Before Load,
		/// mFormulas is null.
		/// </summary>
		public float GetIncrement(string weight, int boxerLevel)
		{
			if ( weight == "LIGHT")
				return mFormulas[LIGHT_IDX].eval(boxerLevel);
			if ( weight == "MIDDLE")
				return mFormulas[MIDDLE_IDX].eval(boxerLevel);
			if ( weight == "HEAVY")
				return mFormulas[HEAVY_IDX].eval(boxerLevel);
			
			return 0f;
		}
		
		
		
		/// <summary>
		/// Reads on from the importer's current position. After two skipped records, each remaining
		/// record adds columns 1 to 3 to the light, middle and heavy formulas, and column 0 is
		/// ignored: a record 7,1.5,2,3 appends 1.5, 2 and 3. Parsing uses the invariant culture.
		/// </summary>
		public void Load(CSVImporter importer)
		{
			CsvHelper.CsvReader reader = importer.Reader;
			
			// skip first 2 records
			reader.ReadNextRecord();
			reader.ReadNextRecord();
						
			mFormulas = new Formula1d[3];
		    for(int i=0; i<3; ++i)
				mFormulas[i] = new Formula1d(50);
			
			
			while(reader.ReadNextRecord())
			{
			    for(int i=0; i<3; ++i)
				    mFormulas[i].AddValue(float.Parse(reader.Fields[i+1], System.Globalization.CultureInfo.InvariantCulture)) ;
			
			}
			
		}
		
	} // end class GymPowerTable

	
	
	public class ScoreSystem 
	{
		
		
		public GymPowerTable gpTable;
		
		public Dictionary<string, ScoreParams> scoreMultipliers;
				
		public ScoreSystem()
		{
			
		}
		
		/// <summary>
		/// Exactly three rows become ScoreParams, each keyed by its own column 0, and a repeated
		/// key makes Dictionary.Add throw. The gym table is loaded last because it continues on the
		/// same importer.
		/// </summary>
		public void Load(string tableName)
		{
			gpTable = new GymPowerTable();
			
			scoreMultipliers= new Dictionary<string, ScoreParams>();

		
			CSVImporter importer = new CSVImporter(Singleton<GameDatabase>.Instance.LoadText(tableName, ".txt"), false, true);
			
			for(int i=0; i<3; ++i)
			{
				ScoreParams parms  = importer.ParseRow<ScoreParams>() ;
				scoreMultipliers.Add( importer.GetString(0), parms);
			}
			
			gpTable.Load(importer);
		}
		
		
	} // end class ScoreSystem
			
	
	
	
	public class CombatTables
	{
		List<BoxerMove> offensiveMovements;
		List<BoxerMove> defensiveMovements;
		Dictionary<string, DerivateStat> derivateStats;
		
		public Dictionary<Strategy, AbstractStrategy> strategies;
		
		public TabularFormula2d initiative;
		
		public CombatTables()
		{
			derivateStats = new Dictionary<string, DerivateStat>(20);		
			offensiveMovements = new List<BoxerMove>(5);			
			defensiveMovements = new List<BoxerMove>(5);
			initiative = new TabularFormula2d(null) ;
			
			strategies = new Dictionary<Strategy, AbstractStrategy>(5);
		}
		
		
		public void LoadInitiative(string tableName)
		{
			int[,] cols = TableReader<int>.ReadTable(Singleton<GameDatabase>.Instance.LoadText(tableName, ".txt"), CsvFunc.ParseInt);
		
			initiative.SetValues(cols);
		}
		
		/// <summary>
		/// Probabilities are set before sorting, so the ascending-frequency order only decides
		/// which move RandomSelectMove meets first.
		/// </summary>
		public void LoadMovements(string tableName, out  List<BoxerMove> list)
		{
			CSVImporter importer = new CSVImporter(Singleton<GameDatabase>.Instance.LoadText(tableName, ".txt"), false, false);
			list = importer.Parse<BoxerMove>();
			BoxerMove.ComputeProbabilities(list) ;
			list.Sort(BoxerMove.SortByFreq);
		}
		
		/// <summary>
		/// The first header entry names the source stat, in lower case, and each later entry i uses
		/// formulas[i-1]. With headers A,B,C, B gets formulas[0] and C gets formulas[1], both
		/// sourced from "a". A name already loaded gets only its formula replaced.
		/// </summary>
		public void LoadDerivateStats(string tableName)
		{
			CsvHelper.CsvReader reader = new CsvHelper.CsvReader(Singleton<GameDatabase>.Instance.LoadText(tableName, ".txt"));
			// load all traits
			string[] traits ;
			Formula<int>[] formulas = TabularFormula.LoadFormulas(reader, out traits);
			
			string sourceStat = traits[0].ToLower();
			
			for(int i=1; i<traits.Length; i++)
			{
				DerivateStat ds;
				if ( !derivateStats.TryGetValue(traits[i], out ds ) )
				{
					derivateStats.Add(traits[i], new DerivateStat(traits[i], sourceStat, formulas[i-1]));
				}
				else 
				{
					ds.formula = formulas[i-1];
				}
				
			}
			
		}

		/// <summary>
		/// An existing strategy object is reused and reloaded.
		/// </summary>
		public void LoadStrategy(Strategy strategy, string tableName)
		{
			AbstractStrategy s ;
			if (!strategies.TryGetValue(strategy, out s))
			{
				s = new AbstractStrategy();				
				strategies.Add(strategy, s);
			}
			
			s.LoadStats(Singleton<GameDatabase>.Instance.LoadText(tableName, ".txt"));
		}

		public void Load()
		{			
			
			LoadMovements("CombatRules/OffensiveMovements",out offensiveMovements);
			LoadMovements("CombatRules/DefensiveMovements",out defensiveMovements);	
			LoadInitiative("CombatRules/Initiative");
			
			
			LoadDerivateStats("CombatRules/Attack");
			LoadDerivateStats("CombatRules/Defense");
			LoadDerivateStats("CombatRules/Agility");
			LoadDerivateStats("CombatRules/Stamina");
			LoadDerivateStats("CombatRules/Strength");
			LoadDerivateStats("CombatRules/Level");
			LoadDerivateStats("CombatRules/Energy");
			LoadDerivateStats("CombatRules/Injuries");
					
			LoadStrategy(Strategy.Attack1,"CombatRules/Attack1");
			LoadStrategy(Strategy.Attack2,"CombatRules/Attack2");
			LoadStrategy(Strategy.None,"CombatRules/Balanced");
			LoadStrategy(Strategy.Defense1,"CombatRules/Defense1");
			LoadStrategy(Strategy.Defense2,"CombatRules/Defense2");
			
		} // end Load
		
		
		public BoxerMove ChooseDefenseType(float prob)
		{
			return RandomSelectMove(prob, defensiveMovements);
			
		}
		
		public BoxerMove ChooseAttackType(float prob)
		{
			return RandomSelectMove(prob, offensiveMovements);
		}
		
		/// <summary>
		/// Strict comparison keeps the earliest of equally powerful moves, and an empty list gives
		/// null; the other three pickers work the same way.
		/// </summary>
		public BoxerMove BestAttack()
		{
			BoxerMove a = null ;
			foreach(BoxerMove m in offensiveMovements)
			{
				if ( a == null ) 
					a = m ; 
				else if ( m.Power > a.Power )
					a = m;
			}
			return a;
		}
		
		public BoxerMove WorstAttack()
		{
			BoxerMove a = null ;
			foreach(BoxerMove m in offensiveMovements)
			{
				if ( a == null ) 
					a = m ; 
				else if ( m.Power < a.Power )
					a = m;
			}
			return a;
		}
		
		public BoxerMove BestDefense()
		{
			BoxerMove a = null ;
			foreach(BoxerMove m in defensiveMovements)
			{
				if ( a == null ) 
					a = m ; 
				else if ( m.Power > a.Power )
					a = m;
			}
			return a;
		}
		
		public BoxerMove WorstDefense()
		{
			BoxerMove a = null ;
			foreach(BoxerMove m in defensiveMovements)
			{
				if ( a == null ) 
					a = m ; 
				else if ( m.Power < a.Power )
					a = m;
			}
			return a;
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for a name that was never loaded.
		/// </summary>
		public DerivateStat GetDerivateStat(string stat)
		{
			 return derivateStats[stat];
		}
		
		/// <summary>
		/// Subtracts each move's probability in list order and returns the move that drives prob
		/// below zero. With 0.2, 0.3, 0.5 and prob 0.45, the running value goes 0.25, then -0.05,
		/// so the second move is returned. A prob at or above the total gives null.
		/// </summary>
		BoxerMove RandomSelectMove(float prob, List<BoxerMove> table)
		{
			
			BoxerMove choose = null ;
			foreach(BoxerMove m in table)
			{
				prob -= m.Probability;
				if ( prob < 0.0f )
				{
					choose = m ;  
					break;
				}
			}
			
			return choose;
		}
		
		/// <summary>
		/// Below the last index, the entry is interpolated toward the next one and floored, and a
		/// perc of zero or less returns the entry itself. For [10,20,30], lvl 0 with perc 0.5 gives
		/// 15, and lvl 5 gives 30.
		/// </summary>
		public static int Lerp(List<int> table, int lvl, float perc)
		{
			int max = table.Count -1;
			
			if ( lvl < max)
			{
				if ( perc > 0.0f )
					return Mathf.FloorToInt(Mathf.Lerp(table[lvl], table[lvl+1],perc)) ;
				
				return table[lvl];
			}
			
			return table[max];
			
		}
		
		/// <summary>
		/// The stat's level picks the entry, and its XP residual supplies the fraction toward the
		/// next one.
		/// </summary>
		public static int GetInterpolatedValue(Fighter fighter, string statName, List<int> table)
		{
			XpBasedAttribute stat = fighter.GetStat(statName);
			int lvl = stat.value;
			float perc = stat.GetXpResidual();
			return BoxingRules.CombatTables.Lerp(table, lvl, perc);	
		}
		
		
	} // end class CombatTables
	


	
} // end namespace


#endregion
