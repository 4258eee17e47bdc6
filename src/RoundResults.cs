/*
 * Holds one round's tallies of hits, damage, moves, score and knockouts, plus win and KO flags.
 * The constructor and Reset set every field to zero or false.
 */
using UnityEngine;

public class RoundResults 
{
	public float landedHitPoints;
	public int landedHitCount;
	public int damageReduced;
	public int damageInflicted;
	public int moves;
	public float movesTime;
	public int scores;
	public int nKOInficted;
	public int nKORecovery;
	public bool won;
	public bool ko;
	
	public RoundResults()
	{
		Reset();
	}
	
	public void Reset()
	{
		landedHitPoints = 0;
		landedHitCount = 0;
		damageReduced = 0;
		damageInflicted = 0;
		moves = 0;	
		movesTime = 0;
		scores = 0;
		nKOInficted = 0;
		nKORecovery = 0;
		won= false;
		ko = false;
	}
} // end class RoundResults 
