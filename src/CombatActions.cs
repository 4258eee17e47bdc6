/*
 * Flags set as combat actions finish or a defense misses; CombatTutorial polls and clears them.
 */
using UnityEngine;

public class CombatActions 
{
	public bool attackCompleted = false;
	public bool defenseCompleted = false;
	public bool superAttackCompleted = false;
	public bool superDefenseCompleted = false;
	public bool defenseMissed = false;
}
