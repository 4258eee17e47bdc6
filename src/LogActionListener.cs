/*
 * Builds a text log of a simulated fight with one entry per turn. OnStartNewTurn appends an empty
 * entry, clears the shared StringBuilder and writes both fighters' status. Each later handler
 * appends formatted lines for one step of turn resolution and raises a dirty flag. UpdateLogs
 * copies the whole builder text into the last entry, but only when that flag is set. Handlers only
 * read the values passed in. Text appended before the first OnStartNewTurn has no entry to land in
 * and is wiped when that call clears the builder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class LogActionListener
{
    /// <summary>
    /// One string per turn; Logs returns this list itself, so callers see entries change as
    /// UpdateLogs rewrites them.
    /// </summary>
    private List<string> actionLogs;

    /// <summary>
    /// Set by every handler and cleared by UpdateLogs, so the last entry is rewritten only after
    /// something new was appended.
    /// </summary>
    private bool hasNewLogs;

    /// <summary>
    /// Starts with room for 32,000 characters and grows past that as needed; it holds the text of
    /// the current turn only.
    /// </summary>
    private StringBuilder builder = new StringBuilder(32 * 1000);

	public LogActionListener()
	{
        actionLogs = new List<string>(100);
        hasNewLogs = false;
	}

    public List<string> Logs
    {
        get { return actionLogs; }
    }

    /// <summary>
    /// Empties the entries but leaves the builder and flag; UpdateLogs then does nothing until a
    /// new turn adds an entry.
    /// </summary>
    public void Clear()
    {
        actionLogs.Clear();
    }

    public void UpdateLogs()
    {
        if(hasNewLogs && actionLogs.Count > 0)
        {
            // The entry is replaced with the full turn text so far, so repeated calls within a
            // turn keep the latest complete version.
            actionLogs[actionLogs.Count - 1] = builder.ToString();
            hasNewLogs = false;
        }
    }

    public void OnStartNewTurn(int turn, Fighter fighter1, Fighter fighter2) 
    {
        actionLogs.Add(string.Empty);
        // Setting Length to 0 drops the previous turn's text; that text already lives in the
        // previous list entry.
        builder.Length = 0;
        builder.AppendFormat("== BEGIN TURN {0} ==", turn);
        builder.AppendLine();
        builder.AppendFormat("Player 0 hp:{0} eff.att {1} eff.def {2}", fighter1.hp.current, 
                                                       fighter1.GetEnergy(fighter1.attack), 
                                                       fighter1.GetEnergy(fighter1.defense));
        builder.AppendLine();
        builder.AppendFormat("Player 1 hp:{0} eff.att {1} eff.def {2}", fighter2.hp.current,
                                                       fighter2.GetEnergy(fighter2.attack),
                                                       fighter2.GetEnergy(fighter2.defense));
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnUpdateAI(string cond, BoxingRules.Strategy current, BoxingRules.Strategy next)
    {
        builder.AppendFormat("[UpdateAI] Trigger {0}. Transition from strategy {1} to strategy {2}", cond, current, next);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnAttackRoll(PunchEvent ev)
    {
        // The logged roll already includes the malus, so the base is recovered by subtraction.
        // Example: roll 55 with malus 5 prints baseRoll 50.
        builder.AppendFormat("[Initiative] baseRoll:{0} malus:{1}", ev.attackRoll.roll - ev.attackRoll.malus, ev.attackRoll.malus);
        builder.AppendLine();
        builder.AppendFormat("[Initiative] attackRoll:{0} D100:{1}", ev.attackRoll.roll, ev.attackRoll.dice);
        builder.AppendLine();
        if(ev.attackRoll.forcedSwap)
        {
            builder.AppendFormat("[Initiative] too many consecutive attack. Forced swap");
            builder.AppendLine();
        }
        builder.AppendFormat("[Initiative] player {0} in attack", ev.attackFighter.index);
        builder.AppendLine();
        hasNewLogs = true;

    }
    public void OnChooseAttack(AttackData ev)
    {
        builder.AppendFormat("[OffensiveMove] type:{0} damage:{1} cost:{2} typeMul:{3}", ev.type, ev.basePower, ev.baseCost, ev.typeMul);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnChooseDefense(DefenseData ev)
    {
        builder.AppendFormat("[DefensiveMove] type:{0} damage:{1} cost:{2} typeMul:{3}", ev.type, ev.baseGuarding, ev.baseCost, ev.typeMul);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnApplyEnergyCosts(PunchEvent ev, int attCost, int defCost)
    {
        builder.AppendFormat("[ApplyEnergyCost] offense baseCost:{0} super:{1} critic:{2} energyCostMul:{3}", 
                             ev.attack.baseCost, ev.attack.superAttack.energyCostMult, ev.attack.critical.energyCostMult, ev.attack.energyCostMult);
        builder.AppendLine();
        // A dodged defense logs the dodge energy cost instead of the super-defense multiplier.
        if (ev.defense.dodge.dodged)
        {
            builder.AppendFormat("[ApplyEnergyCost] defense baseCost:{0} dodge:{1} super:{2}", 
                                 ev.defense.baseCost, ev.defense.dodge.energyCost, ev.defense.energyCostMult);
        }
        else
        {
            builder.AppendFormat("[ApplyEnergyCost] defense baseCost:{0} super:{1} energyCostMul:{2}",
                                 ev.defense.baseCost, ev.defense.superDefense.energyCostMult, ev.defense.energyCostMult);
        }
        builder.AppendLine();
        // Energy is read from each fighter after costs were applied: the attacking fighter first,
        // then the defender.
        builder.AppendFormat("[ApplyEnergyCost] player:{0} att energy:{1} def energy {2}", ev.attackFighter.index, ev.attackFighter.GetEnergy(ev.attackFighter.attack), ev.attackFighter.GetEnergy(ev.attackFighter.defense));
        builder.AppendLine();

        builder.AppendFormat("[ApplyEnergyCost] player:{0} att energy:{1} def energy {2}", ev.defenseFighter.index, ev.defenseFighter.GetEnergy(ev.defenseFighter.attack), ev.defenseFighter.GetEnergy(ev.defenseFighter.defense));
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnDodge(PunchEvent ev)
    {
        builder.AppendFormat("[CheckDodge] dodgeRoll:{0} baseRoll:{1} dodgeBonus:{2} eff: {3}", 
                             ev.defense.dodge.roll, ev.defense.dodge.baseRoll,  ev.defense.dodge.dodgeBonus, ev.defense.dodge.efficency);
        builder.AppendLine();

        builder.AppendFormat("[CheckDodge] D100:{0} dodgeRoll:{1}", ev.defense.dodge.dice, ev.defense.dodge.roll);
        builder.AppendLine();

        if(ev.defense.dodge.dodged)
        {
            builder.AppendFormat("[CheckDodge] ATTACK DODGED!");
            builder.AppendLine();
        }
        else
        {
            builder.AppendFormat("[CheckDodge] DODGE FAILED!");
            builder.AppendLine();
        }
        hasNewLogs = true;
    }

    public void OnSuperAttack(PunchEvent ev)
    {
        builder.AppendFormat("[SuperAttack] roll:{0} baseRoll:{1} rollBonus:{2}", ev.attack.superAttack.roll, ev.attack.superAttack.baseRoll, ev.attack.superAttack.rollBonus);
        builder.AppendLine();
        builder.AppendFormat("[SuperAttack] D100:{0} superRoll:{1}", ev.attack.superAttack.dice, ev.attack.superAttack.roll);
        builder.AppendLine();
        if (ev.attack.superAttack.bonus > 0)
        {
            builder.AppendFormat("[SuperAttack] SUPER ATTACK! attackBonus:{0}", ev.attack.superAttack.bonus);
            builder.AppendLine();
        }
        else
        {
            builder.AppendFormat("[SuperAttack] SUPER ATTACK FAILED");
            builder.AppendLine();
        }
        hasNewLogs = true;
    }

    public void OnSuperDefense(PunchEvent ev)
    {
        builder.AppendFormat("[SuperDefense] roll:{0} baseRoll:{1} rollBonus:{2}", ev.attack.superAttack.roll, ev.attack.superAttack.baseRoll, ev.attack.superAttack.rollBonus);
        builder.AppendLine();
        builder.AppendFormat("[SuperDefense] D100:{0} superRoll:{1}", ev.attack.superAttack.dice, ev.attack.superAttack.roll);
        builder.AppendLine();
        // Success or failure wording is chosen solely by whether the bonus is positive.
        if (ev.attack.superAttack.bonus > 0)
        {
            builder.AppendFormat("[SuperDefense] SUPER DEFENSE! defenseBonus:{0}", ev.attack.superAttack.bonus);
            builder.AppendLine();
        }
        else
        {
            builder.AppendFormat("[SuperDefense] SUPER DEFENSE FAILED");
            builder.AppendLine();
        }
        hasNewLogs = true;
    }

    public void OnDamage(PunchEvent ev)
    {
        builder.AppendFormat("[ComputeTotalAttack] base:{0} typeMul:{1} classMul:{2} superAttack:{3} efficiency:{4}",
                             ev.attack.basePower, ev.attack.typeMul, ev.attack.classMul, ev.attack.superAttack.bonus, ev.attack.efficency);
        builder.AppendLine();
        builder.AppendFormat("[ComputeTotalAttack] TOTAL DAMAGE: {0}", ev.attack.totalAttackBonus);
        builder.AppendLine();
        builder.AppendFormat("[ComputeTotalDefense] base:{0} typeMul:{1} classMul:{2} superDefense:{3} efficiency:{4}",
                             ev.defense.baseGuarding, ev.defense.typeMul, ev.defense.classMul, ev.defense.superDefense.bonus, ev.defense.efficency);
        builder.AppendLine();
        // Shows 100 minus the defense bonus. Example: a totalDefenseBonus of 30 prints TOTAL
        // DEFENSE: 70.
        builder.AppendFormat("[ComputeTotalDefense] TOTAL DEFENSE: {0}",  100 - ev.defense.totalDefenseBonus);
        builder.AppendLine();
        builder.AppendFormat("[ComputeDamage] totalDamage:{0}", ev.defense.damage);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnApplyDamage(PunchEvent ev)
    {
        builder.AppendFormat("[ApplyDamage] player {0} hp {1}", ev.defenseFighter.index, ev.defenseFighter.hp.current);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnKOChance(PunchEvent ev)
    {
        // HPLimit is max HP times the threshold percent divided by 100. Example: max 200 with
        // threshold 25 prints 50.
        builder.AppendFormat("[CriticalHit] check for ko chance. fighter {0} HP:{1} HPThreshold:{2}% HPLimit:{3}",
                             ev.defenseFighter.index, ev.defenseFighter.hp.current, ev.attack.critical.hpThreshold, ev.defenseFighter.hp.max*ev.attack.critical.hpThreshold/100);
        builder.AppendLine();

        // A positive critical baseRoll marks that the critical check ran; otherwise only the skip
        // line is written.
        if (ev.attack.critical.baseRoll > 0)
        {
            builder.AppendFormat("[CriticalHit] criticalRoll:{0} criticalHit:{1} criticalHitBonus:{2} superAttackMul: {3} eff: {4}",
                                 ev.attack.critical.roll, ev.attack.critical.baseRoll, ev.attack.critical.criticalBonus, ev.attack.critical.superAttackMul, ev.attack.critical.efficency);
            builder.AppendLine();
            builder.AppendFormat("[CriticalHit] D100:{0} koRoll:{1}", ev.defense.koRecovery.dice, ev.attack.critical.roll);
            builder.AppendLine();
            if (ev.koHit)
            {
                builder.AppendFormat("[CriticalHit] player {0} KNOCKDOWN!!", ev.defenseFighter.index);
                builder.AppendLine();
            }
            else
            {
                builder.AppendFormat("[CriticalHit] KNOCKDOWN FAILED!");
                builder.AppendLine();
            }
        }
        else
        {
            builder.AppendFormat("[CriticalHit] SKIP CRITICAL CHECK");
            builder.AppendLine();    
        }
        hasNewLogs = true;
    }

    public void OnKORecoveryRoll(PunchEvent ev)
    {
        builder.AppendFormat("[KORecovery] player:{0} hp:{1} trying recovery", ev.defenseFighter.index, ev.defenseFighter.hp.current);
        builder.AppendLine();
        builder.AppendFormat("[KORecovery] roll:{0} baseRoll:{1} staminaBonus:{2} strenghtMalue:{3} KO reduction:{4} itemBonus:{5}",
                             ev.defense.koRecovery.roll, ev.defense.koRecovery.baseRoll, ev.defense.koRecovery.staminaBonus, ev.defense.koRecovery.strengthMalus, ev.defense.koRecovery.koReduction, ev.defense.koRecovery.itemBonus);
        builder.AppendLine();
        builder.AppendFormat("[KORecovery] D100:{0} roll:{1}", ev.defense.koRecovery.dice, ev.defense.koRecovery.roll);
        builder.AppendLine();
        // Only a successful recovery gets an outcome line; a failed one adds nothing beyond the
        // roll lines.
        if (!ev.ko)
        {
            builder.AppendFormat("[KORecovery] player {0} RECOVERY!", ev.defenseFighter.index);
            builder.AppendLine();
        }
        hasNewLogs = true;
    }

    public void OnKORecovery(PunchEvent ev)
    {
        builder.AppendFormat("[KORecovery] hpRestored: {0} energyRestored: {1} recoveryTime {2}", 
                             ev.defense.koRecovery.hpRestored, ev.defense.koRecovery.energyRestored, ev.defense.koRecovery.recoveryTime);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnKO(PunchEvent ev)
    {
        // A defender at or below zero HP is logged as a technical KO; otherwise as a plain KO.
        if (ev.defenseFighter.hp.current <= 0)
        {
            builder.AppendFormat("[TECHNICAL KO] player:{0} hp:{1}", ev.defenseFighter.index, ev.defenseFighter.hp.current);
            builder.AppendLine();
        }
        else
        {
            builder.AppendFormat("[KO] player:{0} hp:{1}", ev.defenseFighter.index, ev.defenseFighter.hp.current);
            builder.AppendLine();
        }
        hasNewLogs = true;
    }

    public void OnRecoverHpDuringRound(Fighter fighter, int hp)
    {
        builder.AppendFormat("[HpRestoreDuringRound] player {0} restore hp:{1}", fighter.index, hp);
        builder.AppendLine();
        hasNewLogs = true;
    }
    public void OnRecoverHpAfterKO(Fighter fighter, int hp)
    {
        builder.AppendFormat("[HpRestoreAfterKO] player {0} restore hp:{1}", fighter.index, hp);
        builder.AppendLine();
        hasNewLogs = true;
    }
    public void OnRestoreEnergy(Fighter fighter, int attRestore, int defRestore)
    {
        builder.AppendFormat("[AttEnergyRestore] player {0} restore attack energy {1}", fighter.index, attRestore);
        builder.AppendLine();
        builder.AppendFormat("[DefEnergyRestore] player {0} restore defense energy {1}", fighter.index, defRestore);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnRecoverHpEndRound(Fighter fighter, int energyPerc)
    {
        // Adds 50 before dividing by 100 to round the restored amount. Example: max 150 at 33%
        // prints (4950+50)/100 = 50.
        builder.AppendFormat("[HPRestoreEndRound] player {0} restore energy:{1} perc:{2}", fighter.index, (fighter.hp.max*energyPerc + 50)/100, energyPerc);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnAdvanceTime(float time, float dt)
    {
        builder.AppendFormat("[AdvanceTime] simTime:{0} delta:{1}", time, dt);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnUpdateStrategy(Fighter f)
    {
        // The strategy is printed as the attack and defense values joined by a slash.
        builder.AppendFormat("[UpdateStrategy] player:{0} strategy :{1}", f.index, f.attack + "/" + f.defense);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnRoundStart(int roundNo)
    {
        // Round markers go into the current turn's text, not into an entry of their own.
        builder.AppendFormat(" == ROUND {0} ===", roundNo);
        builder.AppendLine();
        hasNewLogs = true;
    }

    public void OnRoundEnd(int roundNo)
    {
        builder.AppendFormat(" == END ROUND {0} ==", roundNo);
        builder.AppendLine();
        hasNewLogs = true;
    }
}
