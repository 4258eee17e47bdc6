/*
 * Runs the rules of a two-fighter boxing match: each punch is resolved as an attack roll against a
 * defense roll, then damage and knockdowns are applied, and round and match scores are built from
 * the results. Init must run first; it binds the combat and score tables, the random generator and
 * the match result object, then Restart prepares both fighters. A caller drives each exchange by
 * choosing strategies with SelectRandomAIAttack and SelectRandomAIDefense, filling AttackData and
 * DefenseData with StartNewAttack and StartNewDefense, and passing both to DamageAndKo, which
 * applies damage, KO and recovery rolls, HP banking and energy costs. Round state lives in the two
 * RoundResults entries and the status flags: InitNewRound clears it, AdvanceTime moves the clock,
 * EndRound folds it into the match results, and ComputeMatchResults picks the winner at the end.
 * Percentage factors go through MultiplyValues, and success chances are compared against a D100
 * roll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using URandom;

namespace BoxingRules
{
    public class BattleLogic
    {
        /// <summary>
        /// Tunable constants read throughout, among them round length, minimum damage, KO recovery
        /// factors and tutorial limits.
        /// </summary>
        public SimParams consts;
        /// <summary>
        /// Handles fight items: they are applied to both fighters on Restart and auto-used as KO
        /// restores at round end, and this object also holds the free KO restore flag behind
        /// CanUseFreeKoRestore.
        /// </summary>
        public RestoreItemLogic fightItems;

        /// <summary>
        /// Weight class taken from fighter1 only; it keys the score multipliers for both sides in
        /// ComputeScores and ComputeMatchScore.
        /// </summary>
        string category;
        /// <summary>
        /// Random source for the d100 rolls, move choices and timings; ChooseMissPunch and
        /// ChoosePunchType draw from UnityEngine.Random instead.
        /// </summary>
        IRandomGenerator rng;
        CombatTables combatTables;
        ScoreSystem scoreSystem;
        ChallengeMatchResults matchResults;
        /// <summary>
        /// Per-round tallies, index 0 for the player and 1 for the adversary, matching how EndRound
        /// maps them to playerScore and adversaryScore. Cleared by Restart and InitNewRound.
        /// </summary>
        RoundResults[] roundResults;
        /// <summary>
        /// Index 0 is battle.fighter1 and 1 is battle.fighter2. A fighter's opponent is found as
        /// fighters[index ^ 1], which relies on each Fighter.index matching its slot here.
        /// </summary>
        Fighter[] fighters;
        /// <summary>
        /// Level of fighter 0 minus level of fighter 1, set in Init; positive when the player
        /// outranks the adversary. Attack and defense efficiency add it for fighter 0 and subtract
        /// it for fighter 1 before the BonusDiffLevel lookup.
        /// </summary>
        int deltaLvl;

        int currentEventDamage;

        // status
        public bool simStarted, simPaused, roundStarted,
            skipped, interactiveSim, simulated, bettingMode,
            tutorialMode, canAdvanceTime, ko, koHit;
        /// <summary>
        /// Fighter last knocked down, whether or not they got back up; set by KORecovery and KO,
        /// and cleared by Restart and each new round.
        /// </summary>
        public Fighter fighterKO;
        public StrategyAI strategyAI;
        public int roundNo;
        public float roundTime;
        /// <summary>
        /// When set, every attack started by a non-human fighter misses regardless of its miss
        /// chance.
        /// </summary>
        public bool forceMissAttackAI;

        /// <summary>
        /// Only creates the helpers; fighters, tables and rng stay null until Init runs, so Init
        /// must come before any other member.
        /// </summary>
        public BattleLogic()
        {
            fightItems = new RestoreItemLogic();
            strategyAI = new StrategyAI();
            consts = new SimParams();
        }

        /// <summary>
        /// Order matters here: Restart needs fighters and roundResults in place, and
        /// ComputeDamageInfos reads deltaLvl, so deltaLvl is set after Restart and before the
        /// damage infos are built.
        /// </summary>
        public void Init(ChallengeBattle battle, IRandomGenerator irng)
        {
            rng = irng;
            combatTables = Singleton<GameDatabase>.Instance.CombatTables;
            scoreSystem = Singleton<GameDatabase>.Instance.ScoreSystem;
            category = battle.fighter1.Weight;
            matchResults = battle.results;
            roundResults = new RoundResults[] { new RoundResults(), new RoundResults() };
            fighters = new Fighter[] { battle.fighter1, battle.fighter2 };

            Restart();

            deltaLvl = fighters[0].level - fighters[1].level;

            // canAdvanceTime is set only here; Restart leaves it alone, so a caller that clears it
            // must set it back.
            canAdvanceTime = true;

            ComputeDamageInfos(fighters[0]);
            ComputeDamageInfos(fighters[1]);
        }
        public Fighter GetFighter(int index)
        {
            return fighters[index];
        }

        public float simTime
        {
            get { return roundTime; }
        }
        public int round
        {
            get { return roundNo; }
        }
        public Dictionary<Strategy, AbstractStrategy> strategies { get { return combatTables.strategies; } }

        public bool CanUseFreeKoRestore
        {
            get { return !fightItems.usedFreeKoRestore; }
        }

        public string GetDerivateStatPrimary(string stat)
        {
            return combatTables.GetDerivateStat(stat).primary;
        }
        /// <summary>
        /// Derived stats map an input to a number through the combat tables. These overloads feed
        /// the table a whole fighter, the current value of a restorable attribute, or a raw integer
        /// such as an energy level or a percentage.
        /// </summary>
        public int GetDerivateStatValue(string stat, Fighter fighter)
        {
            DerivateStat d = combatTables.GetDerivateStat(stat);
            return d.value(fighter);
        }
        public int GetDerivateStatValue(string stat, Fighter.RestorableAttribute value)
        {
            DerivateStat d = combatTables.GetDerivateStat(stat);
            return d.value(value.current);
        }
        public int GetDerivateStatValue(string stat, int value)
        {
            DerivateStat d = combatTables.GetDerivateStat(stat);
            return d.value(value);
        }
        /// <summary>
        /// Same lookup, but from the stat table of the fighter's current attack strategy (or,
        /// below, its defense strategy), so the result depends on fighter.attack or fighter.defense
        /// at call time.
        /// </summary>
        public int GetAttackStrategyStatValue(string stat, Fighter fighter)
        {
            DerivateStat d = combatTables.strategies[fighter.attack].GetStat(stat);
            return d.value(fighter);
        }
        public int GetDefenseStrategyStatValue(string stat, Fighter fighter)
        {
            DerivateStat d = combatTables.strategies[fighter.defense].GetStat(stat);
            return d.value(fighter);
        }

        // Multiply a list of values
        public static int MultiplyValues(int baseValue, params int[] multPerc)
        {
            // Multiplies the base by each percentage and divides once at the end by 100 per factor
            // used, so rounding happens a single time instead of compounding. Factors equal to 100
            // are skipped and add nothing to the divisor.
            long result = baseValue;
            long div = 1;
            for (int i = 0; i < multPerc.Length; i++)
            {
                // Once the product is zero it stays zero, so the loop stops early.
                if (result == 0)
                {
                    break;
                }
                long v = multPerc[i];
                if (v != 100)
                {
                    result *= v;
                    div *= 100;
                }
            }
            if (result != 0)
            {
                long rem;
                long qt = Math.DivRem(result, div, out rem);
                // Rounds up only above the midpoint: 7 × 151% = 1057 / 100 → 10 rem 57 → 11, while
                // 7 × 150% = 1050 → 10 rem 50 stays 10. A negative product truncates toward zero,
                // because its remainder is never positive.
                if (rem > div / 2)
                {
                    qt++;
                }

                // With no factors, or only factors of 100, div is 1 and the base comes back
                // unchanged. With two factors: 50 × 150% × 90% = 675000 / 10000 = 67 rem 5000,
                // which is not above 5000, so the result is 67.
                return (int)qt;
            }
            return 0;
        }

        /// <summary>
        /// The d100 roll behind the success chances in this class.
        /// </summary>
        public int D100()
        {
            return rng.Range(1, 100);
        }
        public IRandomGenerator Rng { get { return rng; } }
        /// <summary>
        /// Passes when the rolled value is at or below success, so a higher success value passes
        /// more often. The roll comes back through dice so it can be recorded in the attack or
        /// defense data.
        /// </summary>
        public bool D100Check(int success, out int dice)
        {
            dice = D100();
            return dice <= success;
        }
        
        /// <summary>
        /// Resets round and KO state, then re-equips both fighters: fight items are collected and
        /// used before InitCombatAttributes, and each fighter's missDefProb starts at its level's
        /// lower cap, the same floor DecMissDefProb clamps to. Match results and canAdvanceTime are
        /// left as they are.
        /// </summary>
        public void Restart()
        {
            roundNo = 0;
            simStarted = false;
            simPaused = false;
            roundStarted = false;
            skipped = false;
            ko = false;
            koHit = false;
            roundNo = 0;
            roundTime = 0;
            fighterKO = null;
            roundResults[0].Reset();
            roundResults[1].Reset();

            fightItems.CollectAndUseFightItems(fighters[0]);
            fightItems.CollectAndUseFightItems(fighters[1]);

            fighters[0].InitCombatAttributes(combatTables, consts);
            fighters[1].InitCombatAttributes(combatTables, consts);

            fighters[0].missDefProb = strategyAI.GetAIParams(fighters[0].level).AI_MissMinCap;
            fighters[1].missDefProb = strategyAI.GetAIParams(fighters[1].level).AI_MissMinCap;
        }
        /// <summary>
        /// roundNo counts from 1 after Restart's 0. The attack counters read by the tutorial
        /// critical rule are cleared here only outside the tutorial and only when
        /// RESET_INSTANT_ROUND_START is set.
        /// </summary>
        public void InitNewRound()
        {
            roundNo++;
            roundTime = 0;
            fighterKO = null;
            roundResults[0].Reset();
            roundResults[1].Reset();
            roundStarted = true;
            if (!tutorialMode && consts.RESET_INSTANT_ROUND_START)
            {
                fighters[0].numAttacks = 0;
                fighters[1].numAttacks = 0;
                fighters[0].numInstantAttacks = 0;
                fighters[1].numInstantAttacks = 0;
            }
        }
        /// <summary>
        /// Scores the round, appends it to the match results and folds the player's side into the
        /// match totals. It must run once per round, since ComputeScores adds to the scores and the
        /// totals here accumulate.
        /// </summary>
        public void EndRound()
        {
            ComputeScores(roundResults);

            ChallengeRoundResults cr = new ChallengeRoundResults();
            cr.playerScore = roundResults[0].scores;
            cr.adversaryScore = roundResults[1].scores;
            cr.playerKO = roundResults[0].ko;
            cr.adversaryKO = roundResults[1].ko;
            // The round is recorded as the player's when roundResults[0].won is set, otherwise as
            // the adversary's.
            cr.winner = roundResults[0].won ? 0 : 1;
            matchResults.roundResults.Add(cr);

            if (roundResults[0].won)
            {
                matchResults.numRoundsWon++;
            }
            // The adversary's KO is checked first, so if both KO flags were set the player is the
            // winner.
            if (cr.adversaryKO)
            {
                matchResults.ko = true;
                matchResults.winner = 0;
            }
            else if (cr.playerKO)
            {
                matchResults.ko = true;
                matchResults.winner = 1;
            }

            // Only the player's KOs inflicted, damage inflicted and damage reduced feed the match
            // bonuses; the adversary's are not carried over.
            matchResults.numKO += roundResults[0].nKOInficted;
            matchResults.attackBonus += roundResults[0].damageInflicted;
            matchResults.defenseBonus += roundResults[0].damageReduced;

            roundStarted = false;
        }
        /// <summary>
        /// The miss chance comes from the fighter's energy for its chosen attack strategy, fed
        /// through the Miss stat. A fighter with no attack strategy has no miss chance.
        /// </summary>
        public int GetMissProb(Fighter attackFighter)
        {
            if (attackFighter.attack == Strategy.None)
            {
                return 0;
            }

            int punchStrategy = attackFighter.GetEnergy(attackFighter.attack);

            int miss = GetDerivateStatValue("Miss", punchStrategy);
            return miss;
        }

        /// <summary>
        /// A strategy can be picked only when the fighter's energy for it reaches that strategy's
        /// Activation value.
        /// </summary>
        public bool IsStrategyAvailable(Fighter f, Strategy s)
        {
            int activation = this.combatTables.strategies[s].GetStatValue("Activation", f);
            return f.GetEnergy(s) >= activation;
        }

        /// <summary>
        /// Returns a random delay built from a normal-shaped value rr. Outside the tutorial, and
        /// always in betting mode, the fighter's AI parameters turn rr and the opponent's
        /// att2Energy into the delay. Betting mode cuts any delay above 1 to 65%, so 2.0 becomes
        /// 1.3. In the tutorial the delay lies between 5 and 8, because Mathf.Lerp clamps rr to
        /// 0..1.
        /// </summary>
        public float MoveBoxers(Fighter fighter, Fighter opponent)
        {
            float rr = (float)URandom.NormalDistribution.Normalize(rng.Random(), temperature: 3);
            if (!tutorialMode || bettingMode)
            {
                AIParams ai_params = this.strategyAI.GetAIParams(fighter.level);
                float evtTime = ai_params.GetMoveTime(rr, opponent.att2Energy.current);
                if (this.bettingMode && evtTime > 1f)
                {
                    evtTime *= 0.65f;
                }
                return evtTime;
            }
            float t = UnityEngine.Mathf.Lerp(5f, 8f, rr);
            return t;
        }

        /// <summary>
        /// Without a KO, the player wins only with at least NUM_ROUNDS_TO_WIN rounds won. The
        /// tutorial forces a player win even after a KO against them. ComputeMatchScore runs last,
        /// so this is called once, after the final EndRound.
        /// </summary>
        public void ComputeMatchResults()
        {
            if (!matchResults.ko)
            {
                if (matchResults.numRoundsWon >= consts.NUM_ROUNDS_TO_WIN)
                {
                    matchResults.winner = 0;
                }
                else
                {
                    matchResults.winner = 1;
                }
            }
            if (tutorialMode)
            {
                matchResults.winner = 0;
            }

            ComputeMatchScore(matchResults, consts);
        }

        #region Time management

        /// <summary>
        /// AdvanceTime clamps the clock at ROUND_TIME, so this turns true exactly when the limit is
        /// reached.
        /// </summary>
        public bool CheckRoundCompleted()
        {
            return roundTime >= consts.ROUND_TIME;
        }
        /// <summary>
        /// Does nothing while canAdvanceTime is false. The KO and KO-recovery pauses in simulated
        /// mode also go through here, so they cannot push the clock past the round length.
        /// </summary>
        public void AdvanceTime(float dt)
        {
            if (canAdvanceTime)
            {
                roundTime = Mathf.Min(roundTime + dt, consts.ROUND_TIME);
            }
        }

        #endregion

        /// <summary>
        /// Restores the HpRecovery amount at round end and logs it as a RestoreEvent when an event
        /// list is given; a null list only skips the logging. KO restore items are then used
        /// automatically for both fighters outside interactive play, and only for the non-human
        /// fighter within it.
        /// </summary>
        public void HpRecoveryEndRound(Fighter fighter, List<SimAction> events)
        {
            int recovered = GetDerivateStatValue("HpRecovery", fighter);
            fighter.hp.Restore(recovered);
            if (events != null)
            {
                events.Add(new RestoreEvent(roundTime, fighter, 0, recovered));
            }
            // Emergency Kit
            if (!interactiveSim || !fighter.IsHuman)
            {
                fightItems.UseKORestoreItemsAuto(roundTime, fighter, events);
            }
        }

        /// <summary>
        /// Attack1 reads the super-attack efficiency from att1Energy. Any other value, None
        /// included, reads the normal efficiency from att2Energy. The result is a percentage used
        /// as a MultiplyValues factor.
        /// </summary>
        public int GetAttackEff(Fighter fighter)
        {
            if (fighter.attack == Strategy.Attack1)
            {
                return GetDerivateStatValue("SuperAttackEff", fighter.att1Energy);
            }
            else
            {
                return GetDerivateStatValue("AttackEff", fighter.att2Energy);
            }
        }
        /// <summary>
        /// Defense1 reads SuperDefenseEff from def1Energy; every other value reads DefenseEff from
        /// def2Energy.
        /// </summary>
        public int GetDefenseEff(Fighter fighter)
        {
            if (fighter.defense == Strategy.Defense1)
            {
                return GetDerivateStatValue("SuperDefenseEff", fighter.def1Energy);
            }
            else
            {
                return GetDerivateStatValue("DefenseEff", fighter.def2Energy);
            }
        }
        /// <summary>
        /// Regeneration while attacking: the four regen amounts come from the current attack
        /// strategy's table, so fighter.attack must be a key of strategies.
        /// </summary>
        public void RestoreEnergyInAttack(Fighter fighter)
        {
            int def1 = GetAttackStrategyStatValue("Defense1Regen", fighter);
            int def2 = GetAttackStrategyStatValue("Defense2Regen", fighter);
            int att1 = GetAttackStrategyStatValue("Attack1Regen", fighter);
            int att2 = GetAttackStrategyStatValue("Attack2Regen", fighter);
            fighter.att1Energy.Restore(att1);
            fighter.def1Energy.Restore(def1);
            fighter.att2Energy.Restore(att2);
            fighter.def2Energy.Restore(def2);
        }
        /// <summary>
        /// Same as RestoreEnergyInAttack, but the regen amounts come from the current defense
        /// strategy.
        /// </summary>
        public void RestoreEnergyInDefense(Fighter fighter)
        {
            int def1 = GetDefenseStrategyStatValue("Defense1Regen", fighter);
            int def2 = GetDefenseStrategyStatValue("Defense2Regen", fighter);
            int att1 = GetDefenseStrategyStatValue("Attack1Regen", fighter);
            int att2 = GetDefenseStrategyStatValue("Attack2Regen", fighter);
            fighter.att1Energy.Restore(att1);
            fighter.def1Energy.Restore(def1);
            fighter.att2Energy.Restore(att2);
            fighter.def2Energy.Restore(def2);
        }
        /// <summary>
        /// Applies the HP banked in hpRestored by the recovery after each exchange, then clears it
        /// so the same amount cannot be applied twice.
        /// </summary>
        public void RestoreKo(Fighter fighter)
        {
            fighter.hp.Restore(fighter.hpRestored);
            fighter.hpRestored = 0;
        }
        /// <summary>
        /// Zero or negative amounts are ignored, so HP is never lowered here.
        /// </summary>
        public void HpRecoveryAfterKO(Fighter fighter, int recovererd)
        {
            if (recovererd > 0)
            {
                fighter.hp.Restore(recovererd);
            }
        }

        /// <summary>
        /// Banks HP for a later RestoreKo instead of restoring it now. If the attack strategy has a
        /// nonzero HpRegen, the amount is HpRecovery scaled by attack efficiency, so 20 at 75%
        /// gives 15; otherwise it is zero. Any amount still banked is overwritten.
        /// </summary>
        void HpRecoveryAfterAttack(Fighter fighter)
        {
            AbstractStrategy attackStrategy = combatTables.strategies[fighter.attack];
            int regen = attackStrategy.GetStatValue("HpRegen", fighter);
            if (regen != 0)
            {
                fighter.hpRestored = GetDerivateStatValue("HpRecovery", fighter);
                int effValue = GetAttackEff(fighter);
                fighter.hpRestored = MultiplyValues(fighter.hpRestored, effValue);
            }
            else
            {
                fighter.hpRestored = 0;
            }
        }
        /// <summary>
        /// Defense counterpart: it banks HP the same way, using the defense strategy and defense
        /// efficiency. DamageAndKo runs it for the defender, and the attack version for the
        /// attacker, on every exchange.
        /// </summary>
        void HpRecoveryAfterDefense(Fighter fighter)
        {
            AbstractStrategy defenseStrategy = combatTables.strategies[fighter.defense];
            int regen = defenseStrategy.GetStatValue("HpRegen", fighter);
            if (regen != 0)
            {
                fighter.hpRestored = GetDerivateStatValue("HpRecovery", fighter);
                int effValue = GetDefenseEff(fighter);
                fighter.hpRestored = MultiplyValues(fighter.hpRestored, effValue);
            }
            else
            {
                fighter.hpRestored = 0;
            }
        }

        /// <summary>
        /// Fills damageInfo with best and worst outcomes. Each bound multiplies a base stat by the
        /// strongest or weakest move power, and by efficiency at full (100) or empty (0) energy
        /// plus the level bonus. For example, attMax 20, power 150 and perfMax 110 with no level
        /// bonus give 20 × 150% × 110% = 33.
        /// </summary>
        void ComputeDamageInfos(Fighter f)
        {
            int attMax = GetDerivateStatValue("DamageBaseMax", f);
            int attMin = GetDerivateStatValue("DamageBaseMin", f);
            int defense = GetDerivateStatValue("GuardingBase", f);
            int lvlBonus = GetDerivateStatValue("BonusDiffLevel", f.maxLevel + deltaLvl);
            int saMult1 = GetDerivateStatValue("SuperAttBonus", f);
            int sdMult1 = GetDerivateStatValue("SuperDefBonus", f);
            int perfMax = GetDerivateStatValue("AttackEff", 100);
            int perfMin = GetDerivateStatValue("AttackEff", 0);
            int saPerfMax = GetDerivateStatValue("SuperAttackEff", 100);
            int saPerfMin = GetDerivateStatValue("SuperAttackEff", 0);
            int sdPerfMax = GetDerivateStatValue("DefenseEff", 100);
            int sdPerfMin = GetDerivateStatValue("DefenseEff", 0);
            int gdPerfMax = GetDerivateStatValue("SuperDefenseEff", 100);
            int gdPerfMin = GetDerivateStatValue("SuperDefenseEff", 0);
            BoxerMove maxMult = combatTables.BestAttack();
            BoxerMove minMult = combatTables.WorstAttack();
            BoxerMove maxDefaultDefense = combatTables.BestAttack();
            BoxerMove minDefaultDefense = combatTables.WorstAttack();

            // Normal
            f.damageInfo.maxAttack = MultiplyValues(attMax, maxMult.Power, perfMax + lvlBonus);
            f.damageInfo.minAttack = MultiplyValues(attMin, minMult.Power, perfMin + lvlBonus);
            f.damageInfo.maxDefense = MultiplyValues(defense, maxDefaultDefense.Power, sdPerfMax + lvlBonus);
            f.damageInfo.minDefense = MultiplyValues(defense, minDefaultDefense.Power, sdPerfMin + lvlBonus);

            // Super attack/defense
            f.damageInfo.maxSuperAttack = MultiplyValues(attMax, maxMult.Power, 100 + saMult1, saPerfMax + lvlBonus);
            f.damageInfo.minSuperAttack = MultiplyValues(attMin, minMult.Power, 100 + saMult1, saPerfMin + lvlBonus);
            f.damageInfo.maxSuperDefense = MultiplyValues(defense, maxDefaultDefense.Power, 100 + sdMult1, gdPerfMax + lvlBonus);
            f.damageInfo.minSuperDefense = MultiplyValues(defense, minDefaultDefense.Power, 100 + sdMult1, gdPerfMin + lvlBonus);
        }

        /// <summary>
        /// Moves missDefProb one AI_MissDefenseMul step up, never past AI_MissMaxCap for the
        /// fighter's level.
        /// </summary>
        void IncMissDefProb(Fighter fighter)
        {
            AIParams ai_params = strategyAI.GetAIParams(fighter.level);
            fighter.missDefProb += ai_params.AI_MissDefenseMul;
            if (fighter.missDefProb > ai_params.AI_MissMaxCap) fighter.missDefProb = ai_params.AI_MissMaxCap;
        }
        /// <summary>
        /// One step down, never below AI_MissMinCap, the value Restart starts from.
        /// </summary>
        void DecMissDefProb(Fighter fighter)
        {
            AIParams ai_params = strategyAI.GetAIParams(fighter.level);
            fighter.missDefProb -= ai_params.AI_MissDefenseMul;
            if (fighter.missDefProb < ai_params.AI_MissMinCap) fighter.missDefProb = ai_params.AI_MissMinCap;
        }

        /// <summary>
        /// Resolves one punch from the data filled by StartNewAttack and StartNewDefense; the
        /// attacker is the other slot, found with index ^ 1. A dodge or a miss deals nothing.
        /// Otherwise the defense bonus cuts the attack bonus as a percentage, and the result is
        /// floored at MIN_DAMAGE. After damage, KO checks and stats, both fighters bank HP recovery
        /// and pay energy costs, even on a miss or dodge. Returns the damage dealt.
        /// </summary>
        public int DamageAndKo(Fighter defenseFighter, AttackData attackData, DefenseData defenseData)
        {
            // Being attacked clears the defender's numInstantAttacks counter.
            defenseFighter.numInstantAttacks = 0;

            int damage;
            Fighter attackFighter = fighters[defenseFighter.index ^ 1];
            if (defenseData.dodge.dodged)
            {
                damage = 0;
            }
            else if (attackData.missed)
            {
                damage = 0;
            }
            else
            {
                // Tutorial betting mode doubles the attack against the adversary. This changes
                // attackData itself, so UpdateStats later counts the doubled value.
                if (tutorialMode && bettingMode && defenseFighter.index == 1)
                {
                    attackData.totalAttackBonus *= 2;
                }

                // With an attack bonus of 40 and a defense bonus of 25, damage is 40 × 75% = 30. A
                // defense bonus of 100 or more gives zero or less, and the floor below then raises
                // it to MIN_DAMAGE.
                damage = MultiplyValues(attackData.totalAttackBonus, 100 - defenseData.totalDefenseBonus);

                if (damage < consts.MIN_DAMAGE)
                {
                    damage = consts.MIN_DAMAGE;
                }
                // A landed punch that met no defense bonus, or no defense strategy at all, shifts
                // the attacker's missDefProb up a step and the defender's down a step.
                if (defenseData.totalDefenseBonus == 0 || defenseFighter.defense == Strategy.None)
                {
                    IncMissDefProb(attackFighter);
                    DecMissDefProb(defenseFighter);
                }
            }

            // ApplyDamage runs for zero damage too; injuries are rolled only for positive damage.
            defenseFighter.ApplyDamage(damage);

            if (damage > 0)
            {
                CheckInjuries(defenseFighter, damage);
            }

            // A dodge or a miss skips the KO check and the stats update, so such a punch never
            // counts as a hit, a KO, or reduced damage.
            if (!defenseData.dodge.dodged && !attackData.missed)
            {
                // KOCheck runs first because UpdateStats reads the ko and koHit flags it sets.
                KOCheck(defenseFighter, defenseData, attackData, damage);
                UpdateStats(attackData.totalAttackBonus, damage, defenseFighter.index);
            }

            defenseData.damage = damage;
            defenseData.computed = true;

            // Hp recovery
            HpRecoveryAfterAttack(attackFighter);

            // Recovery is banked before ApplyAttackCosts calls ConsumeAttack, so it reads
            // efficiency from the energy held before that call. The attack cost also includes the
            // critical multiplier that KOCheck sets on a landed punch.
            ApplyAttackCosts(attackData, attackFighter);

            HpRecoveryAfterDefense(defenseFighter);

            ApplyDefenseCosts(defenseData, defenseFighter);

            return damage;
        }

        /// <summary>
        /// The round point goes to the side with more landed hit points. With equal points, more
        /// landed hits decide, and the player also takes a tie there: 30 points each with 4 hits
        /// against 5 gives the adversary the RoundScore. Each KO inflicted then adds KoScore.
        /// </summary>
        public void ComputeScores(RoundResults[] roundResults)
        {
            ScoreParams scoreParams = scoreSystem.scoreMultipliers[category];

            if (roundResults[0].landedHitPoints == roundResults[1].landedHitPoints)
            {
                if (roundResults[0].landedHitCount >= roundResults[1].landedHitCount)
                {
                    roundResults[0].scores += scoreParams.RoundScore;
                }
                else
                {
                    roundResults[1].scores += scoreParams.RoundScore;
                }
            }
            else if (roundResults[0].landedHitPoints >= roundResults[1].landedHitPoints)
            {
                roundResults[0].scores += scoreParams.RoundScore;
            }
            else
            {
                roundResults[1].scores += scoreParams.RoundScore;
            }

            if (roundResults[0].nKOInficted > 0)
            {
                roundResults[0].scores += scoreParams.KoScore * roundResults[0].nKOInficted;
            }
            if (roundResults[1].nKOInficted > 0)
            {
                roundResults[1].scores += scoreParams.KoScore * roundResults[1].nKOInficted;
            }

            // A side that was KO'd loses the round outright, and the other side gets BonusKO.
            // These branches set only the winner's won flag, so the loser's flag stays as Reset
            // left it.
            if (roundResults[0].ko)
            {
                roundResults[1].scores += scoreParams.BonusKO;
                roundResults[1].won = true;
            }
            else if (roundResults[1].ko)
            {
                roundResults[0].scores += scoreParams.BonusKO;
                roundResults[0].won = true;
            }
            else if (roundResults[0].scores >= roundResults[1].scores)
            {
                roundResults[0].won = true;
                roundResults[1].won = false;
            }
            else
            {
                roundResults[0].won = false;
                roundResults[1].won = true;
            }
        }
        /// <summary>
        /// Only a player win earns a score; any other winner zeroes every component. The consts
        /// parameter hides the field of the same name.
        /// </summary>
        public void ComputeMatchScore(ChallengeMatchResults results, SimParams consts)
        {
            ScoreParams scoreParams = scoreSystem.scoreMultipliers[category];

            if (results.winner == 0)
            {
                results.koBonus = scoreParams.KoScore * results.numKO;
                if (results.ko)
                {
                    // A KO win counts the rounds never fought as won: with 12 rounds and a KO in
                    // round 5, five results are recorded and 7 more rounds are added. This changes
                    // numRoundsWon, so the method must run only once per match.
                    results.numRoundsWon += consts.NUM_ROUNDS - results.roundResults.Count;
                    results.koBonus += scoreParams.BonusKO;
                }

                results.roundWinScore = results.numRoundsWon * scoreParams.RoundScore;

                // The summed damage totals are scaled and rounded up, replacing the raw sums, so a
                // second call would scale them twice.
                results.attackBonus = Mathf.CeilToInt((float)results.attackBonus * scoreParams.BonusAttackNorm);
                results.defenseBonus = Mathf.CeilToInt(((float)results.defenseBonus) * scoreParams.BonusDefenseNorm);
                results.matchScoreBase = results.roundWinScore + results.koBonus + results.attackBonus + results.defenseBonus;
                // The final score is the base times the player's current gym power. Without a
                // PlayerData instance, matchScore is left unchanged.
                if (Singleton<PlayerData>.Instance != null)
                {
                    results.matchScore = Mathf.RoundToInt((float)results.matchScoreBase * Singleton<PlayerData>.Instance.gymPower.current);
                }
            }
            else
            {
                results.koBonus = 0;
                results.roundWinScore = 0;
                results.attackBonus = 0;
                results.defenseBonus = 0;
                results.matchScoreBase = 0;
                results.matchScore = 0;
            }
        }
        /// <summary>
        /// Fills attack for a new punch: it counts the punch, drops any defense stance, rolls the
        /// miss, then picks the move, rolls the super attack and computes the total. The last three
        /// must stay in this order, since the total reads base power and type from the move and the
        /// bonus from the super roll.
        /// </summary>
        public void StartNewAttack(AttackData attack, Fighter fighter)
        {
            fighter.numAttacks++;
            fighter.defense = Strategy.None;

            if (!fighter.IsHuman && forceMissAttackAI)
            {
                attack.missed = true;
            }
            else
            {
                int missValue = GetMissProb(fighter);
                // A miss chance of zero or less skips the roll entirely.
                if (missValue > 0)
                {
                    attack.missed = D100() <= missValue;
                }
                else
                {
                    attack.missed = false;
                }
            }

            ComputeAttackMove(fighter, attack);
            CheckForSuperAttack(attack, fighter);
            ComputeTotalAttack(attack, fighter);
        }
        /// <summary>
        /// Delay between attacks in a sequence, between the level's AI_SEQ_MIN_ATTACK_TIME and
        /// AI_SEQ_MAX_ATTACK_TIME; Mathf.Lerp clamps the random factor to that range.
        /// </summary>
        public float SequenceAttackTime(Fighter fighter)
        {
            float rr = (float)URandom.NormalDistribution.Normalize(rng.Random(), temperature: 3);
            AIParams ai_params = strategyAI.GetAIParams(fighter.level);
            float evtTime = Mathf.Lerp(ai_params.AI_SEQ_MIN_ATTACK_TIME, ai_params.AI_SEQ_MAX_ATTACK_TIME, rr);
            return evtTime;
        }

        /// <summary>
        /// In the tutorial the adversary always uses Attack2. Otherwise Attack1 is chosen only when
        /// the fighter has the energy for it and a d100 roll is at or below the level's
        /// super-attack probability; every other case falls back to Attack2.
        /// </summary>
        public void SelectRandomAIAttack(Fighter fighter, Fighter opponent)
        {
            if (tutorialMode && fighter.index == 1)
            {
                fighter.attack = Strategy.Attack2;
            }
            else if (IsStrategyAvailable(fighter, Strategy.Attack1))
            {
                AIParams ai_params = strategyAI.GetAIParams(fighter.level);
                int superAttackProb = ai_params.GetSuperAttackProb(fighter);
                if (D100() <= superAttackProb)
                {
                    fighter.attack = Strategy.Attack1;
                }
                else
                {
                    fighter.attack = Strategy.Attack2;
                }
            }
            else
            {
                fighter.attack = Strategy.Attack2;
            }
        }

        /// <summary>
        /// Picks a move from the attack table with rng and maps its name to a punch-type string; no
        /// damage is computed.
        /// </summary>
        public string RandomPunch()
        {
            BoxerMove moveData = combatTables.ChooseAttackType(rng.Random());
            return ChoosePunchType(moveData.Name);
        }
        /// <summary>
        /// Range(0, 4) on integers yields 0 to 3, so r_hook_b comes up for both 2 and 3: half of
        /// the misses, against a quarter each for the other two.
        /// </summary>
        string ChooseMissPunch()
        {
            int r = UnityEngine.Random.Range(0, 4);
            if (r == 0) return "l_hook";
            else if (r == 1) return "l_upper";
            else return "r_hook_b";
        }
        /// <summary>
        /// Jab and Cross map to one string each. Uppercut and Hook pick a side and then an optional
        /// _b suffix by two independent coin flips, giving four variants. Any other name is logged
        /// as an error and null is returned.
        /// </summary>
        string ChoosePunchType(string type)
        {
            string ret = null;
            if (type == "Jab")
            {
                ret = "jab";
            }
            else if (type == "Cross")
            {
                ret = "cross";
            }
            else if (type == "Uppercut")
            {
                if (UnityEngine.Random.value < 0.5)
                {
                    ret = "l_upper";
                }
                else
                {
                    ret = "r_upper";
                }
                if (UnityEngine.Random.value > 0.5)
                {
                    ret += "_b";
                }
            }
            else if (type == "Hook")
            {
                if (UnityEngine.Random.value < 0.5)
                {
                    ret = "l_hook";
                }
                else
                {
                    ret = "r_hook";
                }
                if (UnityEngine.Random.value > 0.5)
                {
                    ret += "_b";
                }
            }
            else
            {
                DbgUtil.Error("Invalid punch type:" + type);
            }
            return ret;
        }

        /// <summary>
        /// Base power falls between the fighter's DamageBaseMin and DamageBaseMax by a d100 roll,
        /// rounded up: min 10, max 30 and roll 37 give 17.4, so 18. The totals are reset here and
        /// filled later by ComputeTotalAttack.
        /// </summary>
        void ComputeAttackMove(Fighter fighter, AttackData punchData)
        {
            BoxerMove moveData = combatTables.ChooseAttackType(rng.Random());
            DerivateStat offenseMax = combatTables.GetDerivateStat("DamageBaseMax");
            DerivateStat offenseMin = combatTables.GetDerivateStat("DamageBaseMin");
            punchData.roll = D100();
            punchData.basePower = Mathf.CeilToInt(Mathf.Lerp((float)offenseMin.value(fighter), (float)offenseMax.value(fighter), ((float)punchData.roll) * 0.01f));
            punchData.punchClass = moveData.Name;
            // A miss takes its type from ChooseMissPunch instead of from the move, while
            // punchClass, power and cost still come from the move.
            if (punchData.missed)
            {
                punchData.type = ChooseMissPunch();
            }
            else
            {
                punchData.type = ChoosePunchType(moveData.Name);
            }
            punchData.typeMul = moveData.Power;
            punchData.baseCost = moveData.EnergyCost;
            punchData.totalAttack = 0;
            punchData.totalAttackBonus = 0;
            // 100 is neutral in MultiplyValues, so classMul leaves the total unchanged.
            punchData.classMul = 100;
            punchData.energyCostMult = GetAttackStrategyStatValue("EnergyCostMult", fighter);
        }
        /// <summary>
        /// The cost is the move's base cost scaled by the super-attack, critical and strategy
        /// percentages; 10 at 150%, 100% and 100% costs 15.
        /// </summary>
        void ApplyAttackCosts(AttackData attack, Fighter fighter)
        {
            attack.totalCost = MultiplyValues(attack.baseCost,
                attack.superAttack.energyCostMult,
                attack.critical.energyCostMult,
                attack.energyCostMult);
            fighter.ConsumeAttack(attack.totalCost);
        }
        /// <summary>
        /// The super-attack chance is the fighter's base chance plus the attack strategy's bonus.
        /// On failure the bonus is 0 and the cost multiplier 100, and both are neutral in the later
        /// steps.
        /// </summary>
        void CheckForSuperAttack(AttackData attack, Fighter attackFighter)
        {
            attack.superAttack.baseRoll = GetDerivateStatValue("SuperAttack", attackFighter);
            attack.superAttack.rollBonus = GetAttackStrategyStatValue("SuperAttack", attackFighter);
            attack.superAttack.roll = attack.superAttack.baseRoll + attack.superAttack.rollBonus;
 
            if (D100Check(attack.superAttack.roll, out attack.superAttack.dice))
            {
                attack.superAttack.bonus = GetDerivateStatValue("SuperAttBonus", attackFighter);
                attack.superAttack.energyCostMult = GetDerivateStatValue("SuperAttackCost", attackFighter);
            }
            else
            {
                attack.superAttack.bonus = 0;
                attack.superAttack.energyCostMult = 100;
            }
        }
        /// <summary>
        /// Efficiency gains a level bonus looked up at maxLevel shifted by the level gap in the
        /// fighter's own favour: plus deltaLvl for fighter 0, minus deltaLvl for fighter 1.
        /// </summary>
        void ComputeTotalAttack(AttackData attack, Fighter fighter)
        {
            attack.efficency = GetAttackEff(fighter);
            if (fighter.index == 0)
            {
                attack.efficency += GetDerivateStatValue("BonusDiffLevel", fighter.maxLevel + deltaLvl);
            }
            else
            {
                attack.efficency += GetDerivateStatValue("BonusDiffLevel", fighter.maxLevel - deltaLvl);
            }

            // Base power 18 with type 120% and class 100% gives 2160 / 100 = 21 rem 60, rounded to
            // 22. At efficiency 90 the bonus total is 1980 / 100 = 19 rem 80, so 20.
            attack.totalAttack = MultiplyValues(attack.basePower, attack.typeMul, attack.classMul);

            if (attack.superAttack.bonus > 0)
            {
                attack.totalAttackBonus = MultiplyValues(attack.totalAttack, 100 + attack.superAttack.bonus, attack.efficency);
            }
            else
            {
                attack.totalAttackBonus = MultiplyValues(attack.totalAttack, attack.efficency);
            }
        }

        /// <summary>
        /// HP at or below zero is a KO with no roll. Otherwise a critical hit may knock the
        /// defender down: in the tutorial only the adversary can go down this way, with no recovery
        /// roll. Elsewhere a critical gives the defender a KORecovery roll, and only a failed one
        /// is a KO.
        /// </summary>
        void KOCheck(Fighter defenseFighter, DefenseData defenseData, AttackData attackData, int damage)
        {
            if (defenseFighter.hp.current <= 0)
            {
                KO(defenseFighter);
            }
            else if (tutorialMode)
            {
                if (defenseFighter.index == 1)
                {
                    if (CheckCriticalHit(attackData, defenseFighter))
                    {
                        KO(defenseFighter);
                    }
                }
            }
            else
            {
                if (CheckCriticalHit(attackData, defenseFighter))
                {
                    if (!KORecovery(defenseFighter, defenseData, damage))
                    {
                        KO(defenseFighter);
                    }
                }
            }
        }
        /// <summary>
        /// In the tutorial the player's critical chance becomes 100 after a super attack or enough
        /// attacks. Otherwise it is the base plus the strategy bonus, scaled by attack efficiency
        /// and, after a super attack, by 100 plus the super-attack roll. Base 10, bonus 5, super
        /// roll 30 and efficiency 80 give 15 × 130% × 80% = 15.6, rounded to 16. A
        /// fighting-technique bonus is then added.
        /// </summary>
        void ComputeKORoll(AttackData attackData, Fighter attackFighter, Fighter defenseFighter)
        {
            if (tutorialMode && attackFighter.index == 0 &&
                (attackData.superAttack.bonus > 0 || attackFighter.numAttacks >= consts.TUTORIAL_ATT_BEFORE_CRIT))
            {
                attackData.critical.roll = 100;
            }
            else
            {
                attackData.critical.baseRoll = GetDerivateStatValue("CriticalHit", attackFighter);
                attackData.critical.criticalBonus = GetAttackStrategyStatValue("CriticalHit", attackFighter);
                attackData.critical.efficency = GetAttackEff(attackFighter);
                if (attackData.superAttack.bonus > 0)
                {
                    attackData.critical.superAttackMul = 100 + attackData.superAttack.roll;
                    attackData.critical.roll = MultiplyValues(attackData.critical.baseRoll + attackData.critical.criticalBonus,
                        attackData.critical.superAttackMul, attackData.critical.efficency);
                }
                else
                {
                    attackData.critical.superAttackMul = 100;
                    attackData.critical.roll = MultiplyValues(attackData.critical.baseRoll + attackData.critical.criticalBonus,
                        attackData.critical.efficency);
                }
                attackData.critical.roll += attackFighter.GetFightingTecnique("CriticalHit");
            }
        }
        /// <summary>
        /// The KO roll is made only when the defender's HP percentage is below the KoHpThreshold.
        /// In the tutorial it is also made once the attacker has thrown TUTORIAL_ATT_BEFORE_CRIT
        /// attacks. The method returns the koHit field, which is set to false when no roll is
        /// made.
        /// </summary>
        bool CheckCriticalHit(AttackData attackData, Fighter defenseFighter)
        {
            // The threshold is compared with the defender's HP percentage, so the defender must
            // already be below it before any KO roll.
            Fighter attackFighter = fighters[defenseFighter.index ^ 1];
            attackData.critical.hpThreshold = GetDerivateStatValue("KoHpThreshold", defenseFighter);
            // In the tutorial the adversary becomes KO-able below at least 80%, while a threshold
            // of 0 means the HP test cannot pass for the player.
            if (tutorialMode)
            {
                if (defenseFighter.index == 1)
                {
                    attackData.critical.hpThreshold = Mathf.Max(attackData.critical.hpThreshold, 80);
                }
                else
                {
                    attackData.critical.hpThreshold = 0;
                }
            }
            if (defenseFighter.hp.percentace < attackData.critical.hpThreshold
                || (tutorialMode && attackFighter.numAttacks >= consts.TUTORIAL_ATT_BEFORE_CRIT))
            {
                ComputeKORoll(attackData, attackFighter, defenseFighter);
                // On a critical, its cost multiplier is stored for ApplyAttackCosts and one
                // CriticalHit technique is spent if the attacker has any. Without a critical, the
                // multiplier is the neutral 100.
                if (D100Check(attackData.critical.roll, out attackData.critical.dice))
                {
                    koHit = true;
                    attackData.critical.energyCostMult = GetDerivateStatValue("CriticalHitCost", attackFighter);

                    if (attackFighter.GetFightingTecnique("CriticalHit") != 0)
                    {
                        attackData.critical.itemSlot = attackFighter.ConsumeFightingTechnique("CriticalHit");
                    }
                }
                else
                {
                    attackData.critical.energyCostMult = 100;
                    koHit = false;
                }
            }
            else
            {
                koHit = false;
            }

            return koHit;
        }

        /// <summary>
        /// Fills ev for a defense: it drops any attack stance, picks a defense move, then rolls a
        /// dodge. The super-defense roll happens only when no dodge occurred. The total is computed
        /// either way, though DamageAndKo deals no damage after a dodge.
        /// </summary>
        public void StartNewDefense(DefenseData ev, Fighter fighter)
        {
            fighter.attack = Strategy.None;
            ComputeDefenseMove(fighter, ev);
            if (!CheckDodge(ev, fighter))
            {
                CheckForSuperDefense(ev, fighter);
            }
            ComputeTotalDefense(ev, fighter);
        }
        /// <summary>
        /// Mirror of SelectRandomAIAttack without a tutorial case: Defense1 needs enough energy and
        /// a d100 roll at or below the level's super-defense probability; otherwise the fighter
        /// gets Defense2.
        /// </summary>
        public void SelectRandomAIDefense(Fighter fighter, Fighter opponent)
        {
            if (IsStrategyAvailable(fighter, Strategy.Defense1))
            {
                AIParams ai_params = strategyAI.GetAIParams(fighter.level);
                int superDefProb = ai_params.GetSuperDefenseProb(fighter);
                if (D100() <= superDefProb)
                {
                    fighter.defense = Strategy.Defense1;
                }
                else
                {
                    fighter.defense = Strategy.Defense2;
                }
            }
            else
            {
                fighter.defense = Strategy.Defense2;
            }
        }

        /// <summary>
        /// Base guarding comes from the fighter's GuardingBase stat, and type, power and cost come
        /// from a random defense move. The totals start at zero, which is also what remains if
        /// ComputeTotalDefense returns early.
        /// </summary>
        void ComputeDefenseMove(Fighter fighter, DefenseData punchData)
        {
            BoxerMove moveData = combatTables.ChooseDefenseType(rng.Random());
            punchData.baseGuarding = GetDerivateStatValue("GuardingBase", fighter);
            punchData.type = moveData.Name;
            punchData.typeMul = moveData.Power;
            punchData.baseCost = moveData.EnergyCost;
            punchData.classMul = 100;
            punchData.totalDefense = 0;
            punchData.totalDefenseBonus = 0;
            punchData.energyCostMult = GetDefenseStrategyStatValue("EnergyCostMult", fighter);
        }
        /// <summary>
        /// The tutorial never dodges. Otherwise a dodge is possible only while the HP percentage is
        /// at or above DodgeHpThreshold, the reverse of the KO test, which needs HP below a
        /// threshold. The chance is the base plus the strategy bonus, scaled by defense efficiency;
        /// 20 + 10 at 50% gives 15.
        /// </summary>
        bool CheckDodge(DefenseData defense, Fighter defenseFighter)
        {
            if (tutorialMode)
            {
                defense.dodge.dodged = false;
            }
            else
            {
                defense.dodge.hpThreshold = GetDerivateStatValue("DodgeHpThreshold", defenseFighter);
                if (defenseFighter.hp.percentace >= defense.dodge.hpThreshold)
                {
                    defense.dodge.baseRoll = GetDerivateStatValue("Dodge", defenseFighter);
                    defense.dodge.dodgeBonus = GetDefenseStrategyStatValue("Dodge", defenseFighter);
                    defense.dodge.efficency = GetDefenseEff(defenseFighter);
                    defense.dodge.roll = MultiplyValues(defense.dodge.baseRoll + defense.dodge.dodgeBonus, defense.dodge.efficency);
                    defense.dodge.dodged = D100Check(defense.dodge.roll, out defense.dodge.dice);
                }
                else
                {
                    defense.dodge.dodged = false;
                }
            }

            // DodgeCost takes the place of the move's cost in ApplyDefenseCosts, so it is looked
            // up only when a dodge happened.
            if (defense.dodge.dodged)
            {
                defense.dodge.energyCost = GetDerivateStatValue("DodgeCost", defenseFighter);
            }
            return defense.dodge.dodged;
        }
        /// <summary>
        /// Same shape as CheckForSuperAttack: the chance is the base plus the strategy bonus, and
        /// failure leaves the neutral 0 and 100.
        /// </summary>
        void CheckForSuperDefense(DefenseData defense, Fighter defenseFighter)
        {
            defense.superDefense.baseRoll = GetDerivateStatValue("SuperDefense", defenseFighter);
            defense.superDefense.rollBonus = GetDefenseStrategyStatValue("SuperDefense", defenseFighter);
            defense.superDefense.roll = defense.superDefense.baseRoll + defense.superDefense.rollBonus;
            if (D100Check(defense.superDefense.roll, out defense.superDefense.dice))
            {
                defense.superDefense.bonus = GetDerivateStatValue("SuperDefBonus", defenseFighter);
                defense.superDefense.energyCostMult = GetDerivateStatValue("SuperDefenseCost", defenseFighter);
            }
            else
            {
                defense.superDefense.bonus = 0;
                defense.superDefense.energyCostMult = 100;
            }
        }
        /// <summary>
        /// A move without a name leaves both totals at zero. Otherwise efficiency gets the same
        /// level-gap bonus as attacks, and guarding is scaled by the move and class percentages,
        /// then by 100 plus any super-defense bonus and by efficiency. DamageAndKo uses
        /// totalDefenseBonus as the percentage cut from the attack.
        /// </summary>
        void ComputeTotalDefense(DefenseData defense, Fighter fighter)
        {
            if (defense.type == null)
            {
                return;
            }
            defense.efficency = GetDefenseEff(fighter);
            if (fighter.index == 0)
            {
                defense.efficency += GetDerivateStatValue("BonusDiffLevel", fighter.maxLevel + deltaLvl);
            }
            else
            {
                defense.efficency += GetDerivateStatValue("BonusDiffLevel", fighter.maxLevel - deltaLvl);
            }

            defense.totalDefense = MultiplyValues(defense.baseGuarding, defense.typeMul, defense.classMul);

            if (defense.superDefense.bonus > 0)
            {
                defense.totalDefenseBonus = MultiplyValues(defense.totalDefense, 100 + defense.superDefense.bonus, defense.efficency);
            }
            else
            {
                defense.totalDefenseBonus = MultiplyValues(defense.totalDefense, defense.efficency);
            }
        }
        /// <summary>
        /// A dodge pays DodgeCost instead of the move's base cost. Both costs are scaled by the
        /// defense strategy's multiplier, and a non-dodge is also scaled by the super-defense
        /// multiplier.
        /// </summary>
        void ApplyDefenseCosts(DefenseData defense, Fighter fighter)
        {
            if (defense.dodge.dodged)
            {
                defense.totalCost = MultiplyValues(defense.dodge.energyCost, defense.energyCostMult);
            }
            else
            {
                defense.totalCost = MultiplyValues(defense.baseCost, defense.superDefense.energyCostMult, defense.energyCostMult);
            }
            fighter.ConsumeDefense(defense.totalCost);
        }
        /// <summary>
        /// Only human fighters can be injured. An injury needs damage at or above InjuryThreshold
        /// plus the defense strategy's resistance, and a d100 roll at or below the adjusted chance;
        /// each injury increments injuryFlags.
        /// </summary>
        bool CheckInjuries(Fighter defenseFighter, int damage)
        {
            int injuryThreshold = defenseFighter.InjuryThreshold;
            int resistance = GetDefenseStrategyStatValue("InjuryResistance", defenseFighter);
            int itemChance = defenseFighter.GetFightingTecnique("Chance");
            // The Chance technique lowers the injury chance whenever the base chance is under 100:
            // chance 20 with item 10 gives 20 × 110 / 100 − 10 = 12, with integer division.
            int injury_chance = (defenseFighter.InjuryChance*(100 + itemChance))/100 - itemChance;
            injuryThreshold += resistance;

            if (defenseFighter.IsHuman && damage >= injuryThreshold && D100() <= injury_chance)
            {
                matchResults.injuryFlags++;
            }

            return false;
        }

        /// <summary>
        /// Decides whether a defender knocked down by a critical gets up. The chance is the base
        /// KoRecovery value, plus a stamina bonus scaled by the defender's relative HP, minus a
        /// strength malus scaled by the attacker's relative HP, plus KOREC_K2 times the defender's
        /// KoCount, plus any technique bonus.
        /// </summary>
        bool KORecovery(Fighter defenseFighter, DefenseData defenseData, int damage)
        {
            Fighter attackFighter = fighters[defenseFighter.index ^ 1];

            // koHit and fighterKO record the knockdown even if the fighter recovers; ko stays
            // false unless KO runs afterwards.
            koHit = true;
            ko = false;
            fighterKO = defenseFighter;

            defenseData.koRecovery.baseRoll = GetDerivateStatValue("KoRecovery", defenseFighter);
            defenseData.koRecovery.itemBonus = defenseFighter.GetFightingTecnique("KoRecovery");
            defenseData.koRecovery.staminaBonus = Mathf.CeilToInt(defenseFighter.GetStat("stamina").GetRealValue() * defenseFighter.hp.relative * consts.KOREC_K1);
            defenseData.koRecovery.strengthMalus = Mathf.CeilToInt(attackFighter.GetStat("strength").GetRealValue() * attackFighter.hp.relative * consts.KOREC_K1);
            defenseData.koRecovery.koReduction = Mathf.CeilToInt(consts.KOREC_K2 * defenseFighter.KoCount);

            defenseData.koRecovery.roll =   defenseData.koRecovery.baseRoll +
                                            defenseData.koRecovery.staminaBonus -
                                            defenseData.koRecovery.strengthMalus +
                                            defenseData.koRecovery.koReduction;

            defenseData.koRecovery.roll += defenseData.koRecovery.itemBonus;

            bool recover = D100Check(defenseData.koRecovery.roll, out defenseData.koRecovery.dice);
            if (recover)
            {
                // On success the HP to restore and the recovery time are stored in the defense
                // data. The clock moves by that time only in simulated mode.
                defenseData.koRecovery.hpRestored = GetDerivateStatValue("HpRecoveryAfterKO", defenseFighter);
                defenseData.koRecovery.energyRestored = 0;

                defenseData.koRecovery.recoveryTime = ComputeRecoveryTime(defenseFighter.hp.relative, damage);

                
                if (defenseData.koRecovery.itemBonus > 0)
                {
                    defenseData.koRecovery.itemSlot = defenseFighter.ConsumeFightingTechnique("KoRecovery");
                }

                if (simulated)
                {
                    AdvanceTime(defenseData.koRecovery.recoveryTime);
                }
            }

            // When configured, the attack counters reset on every knockdown, whether or not the
            // fighter recovers.
            if (consts.RESET_INSTANT_AFTER_KO)
            {
                fighters[0].numAttacks = 0;
                fighters[1].numAttacks = 0;
            }

            return recover;
        }
        /// <summary>
        /// Marks a real knockout. In simulated mode the clock jumps by KO_TIMEOUT, capped at the
        /// round length by AdvanceTime.
        /// </summary>
        void KO(Fighter defenseFighter)
        {
            koHit = true;
            ko = true;
            fighterKO = defenseFighter;

            if (simulated)
            {
                AdvanceTime(consts.KO_TIMEOUT);
            }
        }

        /// <summary>
        /// Healthier fighters and lighter hits get shorter recoveries: t = hpPercent / sqrt(0.5 +
        /// damage), and Mathf.Lerp clamps t to 0..1, moving from MAX_KO_RECOVERY at 0 toward
        /// KO_MIN_RECOVERY at 1. Relative HP 0.5 and damage 8 give t ≈ 0.17, close to the maximum.
        /// </summary>
        float ComputeRecoveryTime(float hpPercent, int damage)
        {
            float time = hpPercent / Mathf.Sqrt((float)(0.5f + damage));
            return Mathf.Lerp(consts.MAX_KO_RECOVERY, consts.KO_MIN_RECOVERY, time);
        }
        /// <summary>
        /// Records a landed punch. The defender's damageReduced gains the attack bonus minus the
        /// real damage and is kept at zero or more across the round. The attacker gains
        /// damageInflicted and, for positive damage, one landed hit and its points.
        /// </summary>
        void UpdateStats(int totalDamage, int realDamage, int defenseFighterIndex)
        {
            roundResults[defenseFighterIndex].damageReduced += totalDamage - realDamage;
            if (roundResults[defenseFighterIndex].damageReduced < 0)
            {
                roundResults[defenseFighterIndex].damageReduced = 0;
            }

            int attackFighterIndex = defenseFighterIndex ^ 1;
            roundResults[attackFighterIndex].damageInflicted += realDamage;
            if (realDamage > 0)
            {
                roundResults[attackFighterIndex].landedHitCount++;
                roundResults[attackFighterIndex].landedHitPoints += realDamage;
            }

            // After a knockdown, the defender's ko flag takes the final outcome, a recovery is
            // counted when ko is false, and the attacker is credited either way.
            if (koHit)
            {
                roundResults[defenseFighterIndex].ko = ko;
                if (!ko)
                {
                    roundResults[defenseFighterIndex].nKORecovery++;
                }
                roundResults[attackFighterIndex].nKOInficted++;
            }
        }
    }

}
