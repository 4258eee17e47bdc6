/// <summary>
/// Serializable records of one boxing exchange: the initiative roll, the attack and defense
/// breakdowns with their critical, super-move, dodge and KO-recovery sub-rolls, and item-use and
/// restore events. PunchEvent owns one AttackData and one DefenseData. Each of these creates its
/// sub-records once and clears them in place through Reset, so a record can be reused between
/// exchanges rather than reallocated. Most counters reset to 0, super-move and critical energy-cost
/// multipliers to 100, and item slots and recovery time to -1.
/// </summary>
[System.Serializable]
public class SimAction 
{
}

[System.Serializable]
public class AttackRollEvent
{
	public BoxingRules.Strategy p1Strategy;
	public BoxingRules.Strategy p2Strategy;
	public int roll;
	public int dice;
	public int malus;
	public bool forcedSwap;

	public void Reset()
	{
		// Both strategies go back to None along with the numeric fields.
		roll = dice = malus = 0;
		forcedSwap = false;
		p1Strategy = p2Strategy = BoxingRules.Strategy.None;
	}
}

[System.Serializable]
public class PunchEvent
{
	public AttackData attack;
	public DefenseData defense;
	// Exchange context that AttackData/DefenseData do not hold: the fighters, the initiative roll,
	// when the punch starts, and the BattleLogic ko/koHit outcome.
	public Fighter attackFighter, defenseFighter;
	/// <summary>
	/// Created once here and never cleared by ResetAttack or ResetDefense, which reach only the
	/// attack and defense records.
	/// </summary>
	public AttackRollEvent attackRoll = new AttackRollEvent();
	public float startAttackTime;
	public bool ko, koHit;

	public PunchEvent()
	{
		attack = new AttackData();
		defense = new DefenseData();
	}

	/// <summary>
	/// Clears only the attack side. Defense keeps its values until ResetDefense, so both calls are
	/// needed for a fresh exchange.
	/// </summary>
	public void ResetAttack()
	{
		attack.Reset();
	}

	public void ResetDefense()
	{
		defense.Reset();
	}
}

[System.Serializable]
public class DodgeEvent
{
	public int roll;
	public int efficency;
	public int hpThreshold;
	public int dodgeBonus;
	public int baseRoll;
	public int dice;
	
	public int energyCost;
	
	public bool dodged;

	public void Reset()
	{
		// hpThreshold is not cleared here, so it carries over across resets.
		roll=dice=0;
		energyCost = 0;
		dodgeBonus = 0;
		baseRoll = 0;
		efficency = 0;
		dodged = false;
	}
}

[System.Serializable]
public class SuperMove
{
	public int roll;
	public int baseRoll;
	public int rollBonus;
	public int dice;
	public int bonus;
	
	public int energyCostMult;
	
	public void Reset()
	{
		roll = 0;
		baseRoll = 0;
		dice = 0;
		rollBonus = 0;
		bonus = 0;
		// energyCostMult returns to 100 rather than 0, unlike every other field here.
		energyCostMult = 100;
	}
}

[System.Serializable]
public class CriticalHit
{
	public int baseRoll;
	public int superAttackMul;
	public int criticalBonus;
	
	public int hpThreshold;
	public int roll;
	public int dice;
	public int energyCostMult;
	public int efficency;

	public int itemSlot;

	public void Reset()
	{
		roll = dice = 0;
		baseRoll = 0;
		superAttackMul = 0;
		hpThreshold = 0;
		criticalBonus = 0;
		energyCostMult = 100;
		efficency = 0;
		// itemSlot resets to -1 rather than 0, so slot 0 stays distinct from the reset state.
		itemSlot = -1;
	}
}



[System.Serializable]
public class KORecoveryEvent
{
	public int roll;
	public int baseRoll;
	public int itemBonus;
	public int efficency;

	public int hpRestored;
	public int staminaBonus;
	public int strengthMalus;
	public int energyRestored;
	public int koReduction;

	public float recoveryTime;

	public int itemSlot;
	public int dice;

	public void Reset()
	{
		hpRestored = 0;
		staminaBonus = 0;
		strengthMalus = 0;
		energyRestored = 0;
		koReduction = 0;
		itemBonus = 0;

		// recoveryTime resets to -1 rather than 0, so a reset record stays distinct from a zero
		// recovery time.
		recoveryTime = -1.0f;

		roll = 0;
		baseRoll = 0;
		efficency = 0;
		dice = 0;

		itemSlot = -1;
	}
}


[System.Serializable]	
public class AttackData : SimAction
{
	public string type;
	public string punchClass;
	public int roll;
	public int basePower;		// Base factor for attack depending of type
	public int baseCost;
	public int typeMul;
	public int totalAttack;
	public int totalAttackBonus;
	public int efficency;
	public int energyCostMult;
	public int classMul;
	public int totalCost;
	public bool missed;

	public bool hitComputed;

	public CriticalHit critical;
	public SuperMove superAttack;

	/// <summary>
	/// The sub-records must exist before Reset runs, because Reset calls their own Reset methods.
	/// </summary>
	public AttackData()
	{
		critical = new CriticalHit();
		superAttack = new SuperMove();
		Reset();
	}

	public void Reset()
	{
		type = null;
		punchClass = null;
		roll = 0;
		basePower = 0;
		baseCost = 0;
		totalAttack = 0;
		typeMul = 0;
		totalAttackBonus = 0;
		// Unlike the critical and super-move sub-records, AttackData's own multiplier resets to 0.
		energyCostMult = 0;
		efficency = 0;
		classMul = 0;
		totalCost = 0;
		missed = false;
		hitComputed = false;
		critical.Reset();
		superAttack.Reset();
	}
}

[System.Serializable]
public class DefenseData : SimAction
{
	public string type;
	public int baseGuarding;
	public int baseCost;
	public int typeMul;
	public int totalDefense;
	public int totalDefenseBonus;
	public int energyCostMult;
	public int efficency;
	public int classMul;
	public int totalCost;
	public int damage;

	public bool computed;

	public SuperMove superDefense;
	public KORecoveryEvent koRecovery;
	public DodgeEvent dodge;

	public DefenseData()
	{
		// As in AttackData, the sub-records are built first because the Reset call below resets
		// each of them.
		superDefense = new SuperMove();
		koRecovery = new KORecoveryEvent();
		dodge = new DodgeEvent();
		Reset();
	}

	public void Reset()
	{
		type = null;
		baseGuarding = 0;
		baseCost = 0;
		totalDefense = 0;
		totalDefenseBonus = 0;
		energyCostMult = 0;
		efficency = 0;
		classMul = 0;
		totalCost = 0;
		damage = 0;
		computed = false;
		superDefense.Reset();
		koRecovery.Reset();
		dodge.Reset();
	}
}

[System.Serializable]
public class UseItemEvent : SimAction
{
	public Fighter fighter; 
	public string itemId;
	public int energyRestored;
	public bool koRestoreType;

	public UseItemEvent(float time, Fighter current, string item, int energyRecovered, bool koRestore)
	{
		fighter = current;
		itemId = item;
		energyRestored = energyRecovered;
		koRestoreType = koRestore;
	}
}

[System.Serializable]
public class RestoreEvent : SimAction
{
	public Fighter fighter;
	public int energy;       // can be negative
	public int hitPoints;    // can be negative
	
	public RestoreEvent(float time, Fighter current, int energyRestored, int hpRestored)
	{
		fighter = current;
		energy = energyRestored;
		hitPoints = hpRestored;
	}
}

[System.Serializable]
public class RestoreEnergy : SimAction
{
	public int energy;
}
