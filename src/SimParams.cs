/*
 * Holds the fight simulation's tuning values and the row types for the move and score tables.
 * Readonly fields keep their initial values, FromCSV overwrites the others from a parameter table,
 * and GetAttackSpeed maps a move name to a speed factor. BoxerMove reads one move per row and
 * turns frequencies into selection probabilities, while ScoreParams reads its row by column name.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimParams
{
	/// <summary>
	/// These are readonly, so FromCSV cannot change them.
	/// </summary>
	public readonly int NUM_ROUNDS = 5;
	public readonly int NUM_ROUNDS_TO_WIN = 3;
	public readonly float KO_TIMEOUT = 10.0f;
	public readonly float MAX_KO_RECOVERY = 9.5f;
	public readonly float KO_RECOVERY_MAX_EXTRA_TIME = 1.0f;
	public readonly int MAX_COUNT = 10;
	
	/// <summary>
	/// These defaults hold until FromCSV replaces them.
	/// </summary>
	public int TUTORIAL_ATT_BONUS = 130;
	public int TUTORIAL_DEF_BONUS = 130;
	public int TUTORIAL_DEF_MALUS =  75;
	public int TUTORIAL_INI_ROLL_BONUS = 30;		
	public int TUTORIAL_ATT_ROLL_BONUS = 20;
	public int TUTORIAL_DELTA_LVL_ATT = 2;
	public int TUTORIAL_DELTA_LVL_DEF = 2;
	public int TUTORIAL_MIN_HP = 10;
	public int TUTORIAL_ATT_BEFORE_CRIT = 5;
	
	public int MIN_DAMAGE = 1;
	public float ROUND_TIME = 60.0f;
	public float KO_MIN_RECOVERY = 3.5f;
	public float KOREC_K1 = 1.0f;
	public float KOREC_K2 = 5.0f;
	
	public float JAB_SPEED = 0.9f;
	public float CROSS_SPEED = 1.0f;
	public float LHOOK_SPEED = 1.0f;
	public float RHOOK_SPEED = 0.95f;
	public float LUPPERCUT_SPEED = 1.0f;
	public float RUPPERCUT_SPEED = 0.95f;
	public float CROSS_BODY_SPEED = 1.0f;
	public float LHOOK_BODY_SPEED = 1.0f;
	public float RHOOK_BODY_SPEED = 1.0f;
	public float LUPPERCUT_BODY_SPEED = 1.0f;
	public float RUPPERCUT_BODY_SPEED = 0.9f;

	
	public int SuperAttackStartValue;
	public int SuperDefenseStartValue;
	
	public bool RESET_INSTANT_ROUND_START = false;
	public bool RESET_INSTANT_AFTER_KO = true;
	
	/// <summary>
	/// Purely positional: ROUND_TIME comes from the second record stepped to, and each later field
	/// takes column 1 of the next record. Inserting, removing or reordering table rows therefore
	/// shifts every later value.
	/// </summary>
	public void FromCSV(string data)
	{	
		SimpleImporter importer = new SimpleImporter(data);
		
		importer.MoveNext();
		importer.MoveNext();
		ROUND_TIME = importer.GetFloat(1);
		
		importer.MoveNext();
		TUTORIAL_ATT_BONUS = importer.GetInt(1,0);
	
		importer.MoveNext();
		TUTORIAL_ATT_ROLL_BONUS = importer.GetInt(1,0);
	
		importer.MoveNext();
		TUTORIAL_DEF_BONUS = importer.GetInt(1,0);
	
	
		importer.MoveNext();
		TUTORIAL_DEF_MALUS = importer.GetInt(1,0);
	
	
		importer.MoveNext();
		TUTORIAL_INI_ROLL_BONUS = importer.GetInt(1,0);
	
		importer.MoveNext();
		TUTORIAL_DELTA_LVL_ATT = importer.GetInt(1,0);
	
		importer.MoveNext();
		TUTORIAL_DELTA_LVL_DEF = importer.GetInt(1,0);
	
		importer.MoveNext();
		TUTORIAL_MIN_HP = importer.GetInt(1,0);
		
		importer.MoveNext();
		KO_MIN_RECOVERY = importer.GetFloat(1);
		
		
		importer.MoveNext();
		MIN_DAMAGE = importer.GetInt(1,0);
		
		importer.MoveNext();
		KOREC_K1 = importer.GetFloat(1);
		
		importer.MoveNext();
		KOREC_K2 = importer.GetFloat(1);
	
		// Apart from jab, each head punch row is followed by its body variant, an order that
		// differs from the field declarations.
		importer.MoveNext() ;
		JAB_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		CROSS_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		CROSS_BODY_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		LHOOK_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		LHOOK_BODY_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		RHOOK_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		RHOOK_BODY_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		LUPPERCUT_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		LUPPERCUT_BODY_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		RUPPERCUT_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		RUPPERCUT_BODY_SPEED = importer.GetFloat(1) ;
		
		importer.MoveNext() ;
		SuperAttackStartValue = importer.GetInt(1,0) ;
		
		importer.MoveNext() ;
		SuperDefenseStartValue = importer.GetInt(1,0);
	
		importer.MoveNext() ;
		RESET_INSTANT_ROUND_START = importer.GetBool(1);
		
		importer.MoveNext() ;
		RESET_INSTANT_AFTER_KO = importer.GetBool(1);
	
	}	
	
	/// <summary>
	/// Names must match exactly, case included; a _b suffix selects the body variant, and an
	/// unknown name gets 1.0.
	/// </summary>
	public float GetAttackSpeed(string name)
	{
		switch(name)
		{
			case "jab" :
				return JAB_SPEED ;
				
			case "cross" :
				return CROSS_SPEED ;
				
			case "cross_b" :
				return CROSS_BODY_SPEED ;
				
			case "l_hook" :
				return LHOOK_SPEED ;
				
			case "l_hook_b" :
				return LHOOK_BODY_SPEED ;
				
			case "r_hook" :
				return RHOOK_SPEED ;
				
			case "r_hook_b" :
				return RHOOK_BODY_SPEED ;
				
			case "l_upper" :
				return LUPPERCUT_SPEED ;
				
			case "l_upper_b" :
				return LUPPERCUT_BODY_SPEED ;
				
			case "r_upper" :
				return RUPPERCUT_SPEED ;
				
			case "r_upper_b" :
				return RUPPERCUT_BODY_SPEED ;	
				
			default:
				return 1.0f;
				
		}
	}
	
	static Dictionary<string, int> wb;
	
} // end class SimParams

public class BoxerMove : CSVImport
{
	public string Name;
	public int Power;
	public int EnergyCost;
	public int Frequency;	
	/// <summary>
	/// Set only through SetProbability, which ComputeProbabilities calls.
	/// </summary>
	float _probability;
	
	public void SetProbability(float p) { _probability = p; }
	public float Probability { get { return _probability; } }

	/// <summary>
	/// Columns 0 to 3 are name, power, energy cost and frequency.
	/// </summary>
	public void FromCSV(CSVImporter importer)
	{
		Name = importer.GetString(0);
		Power = importer.GetInt(1,0);
		EnergyCost = importer.GetInt(2,0);
		Frequency = importer.GetInt(3, 0);
	}
	
	/// <summary>
	/// Comparison for List.Sort, giving ascending frequency.
	/// </summary>
	public static int SortByFreq(BoxerMove m1, BoxerMove m2)
	{
		return m1.Frequency - m2.Frequency;
	}
	
	/// <summary>
	/// Each move gets its frequency divided by the list total, so frequencies 1 and 3 give 0.25 and
	/// 0.75. If the total is zero, every probability becomes NaN, and RandomSelectMove then returns
	/// null because NaN never compares below zero.
	/// </summary>
	public static void ComputeProbabilities(List<BoxerMove> l)
	{
		int totFrequency = 0;
		foreach(BoxerMove m in l)
		{ totFrequency += m.Frequency ;}
		foreach(BoxerMove m in l)
		{ m.SetProbability((float)m.Frequency / (float)totFrequency) ;}
	}
} // end class BoxerMove

public class ScoreParams: CSVImport 
{
	public int RoundScore;
	public int KoScore;
	public int BonusKO;
	public float BonusDefenseNorm;
	public float BonusAttackNorm;
	
	/// <summary>
	/// Fields are looked up by column header name, not by position.
	/// </summary>
	public void FromCSV(CSVImporter importer)
	{
		RoundScore = importer.GetInt("RoundScore",0);
		KoScore = importer.GetInt("KoScore",0);
		BonusKO = importer.GetInt("BonusKO",0);
		BonusDefenseNorm = importer.GetFloat("BonusDefenseNorm");
		BonusAttackNorm = importer.GetFloat("BonusAttackNorm");
	}
}
