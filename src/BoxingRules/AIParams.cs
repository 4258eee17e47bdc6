/*
 * Holds one row of AI tuning values and turns them into decisions. FromCSV fills every field from
 * columns 1 through 33 of an importer row in a fixed order, and the other methods only read those
 * fields. InstantAttack compares a d100 roll against a probability taken from the gap in attack
 * counts. The two super methods interpolate a probability from a fighter's energy, and GetMoveTime
 * picks a min/max band by opponent attack energy and lerps within it.
 */
using UnityEngine;

namespace BoxingRules
{
	/// <summary>
	/// AIParams
	/// </summary>
	public class AIParams : CSVImport
	{
		public int AI_MIN_TIME_THR1;
		public int AI_MIN_TIME_THR2;
		public int AI_MIN_TIME_THR3;

		public float AI_MIN_TIME_THR1_MIN;
		public float AI_MIN_TIME_THR1_MAX;

		public float AI_MIN_TIME_THR2_MIN;
		public float AI_MIN_TIME_THR2_MAX;

		public float AI_MIN_TIME_THR3_MIN;
		public float AI_MIN_TIME_THR3_MAX;

		public float AI_MIN_TIME_THR4_MIN;
		public float AI_MIN_TIME_THR4_MAX;

		public int AI_InstantAttackMul;
		public float AI_InstantAttackTime;
		public int AI_InstantAttackCap;
		public int AI_BaseDefenseProb;
		public int AI_MissDefenseMul;

		public float AI_SEQ_MIN_ATTACK_TIME;
		public float AI_SEQ_MAX_ATTACK_TIME;
		public int AI_MIN_ATT_SEQ;
		public int AI_MAX_ATT_SEQ;

		public float AI_HandUP_CoolDownMin;
		public float AI_HandUP_CoolDownMax;
		public int AI_HandUP_Prob;

		public int AI_SuperDefHpLoProb;	
		public int AI_SuperDefHpHiProb;	
		public int AI_SuperDefHpLo;	
		public int AI_SuperDefHpHi;	

		public int AI_SuperAttHpLoProb;	
		public int AI_SuperAttHpHiProb;	
		public int AI_SuperAttHpLo;	
		public int AI_SuperAttHpHi;	

		public int AI_MissMinCap;
		public int AI_MissMaxCap;

		public AIParams()
		{
		}

		public void FromCSV(CSVImporter csv)
		{
			// col starts at 0 and is pre-incremented, so the first value comes from column 1 and
			// column 0 is never read here; reordering these lines changes which column feeds which
			// field.
			int col = 0;
			AI_MIN_TIME_THR1 = csv.GetInt(++col);
			AI_MIN_TIME_THR2 = csv.GetInt(++col);
			AI_MIN_TIME_THR3 = csv.GetInt(++col);

			AI_MIN_TIME_THR1_MIN = csv.GetFloat(++col);
			AI_MIN_TIME_THR1_MAX = csv.GetFloat(++col);

			AI_MIN_TIME_THR2_MIN = csv.GetFloat(++col);
			AI_MIN_TIME_THR2_MAX = csv.GetFloat(++col);

			AI_MIN_TIME_THR3_MIN = csv.GetFloat(++col);
			AI_MIN_TIME_THR3_MAX = csv.GetFloat(++col);

			AI_MIN_TIME_THR4_MIN = csv.GetFloat(++col);
			AI_MIN_TIME_THR4_MAX = csv.GetFloat(++col);

			AI_InstantAttackMul = csv.GetInt(++col);
			AI_InstantAttackTime = csv.GetFloat(++col);
			AI_InstantAttackCap = csv.GetInt(++col);
			AI_BaseDefenseProb = csv.GetInt(++col);
			AI_MissDefenseMul = csv.GetInt(++col);

			// The sequence counts are read before the sequence times, the reverse of the field
			// declaration order, so the CSV columns must follow this order.
			AI_MIN_ATT_SEQ = csv.GetInt(++col);
			AI_MAX_ATT_SEQ = csv.GetInt(++col);
			AI_SEQ_MIN_ATTACK_TIME = csv.GetFloat(++col);
			AI_SEQ_MAX_ATTACK_TIME = csv.GetFloat(++col);

			AI_HandUP_CoolDownMin = csv.GetFloat(++col);
			AI_HandUP_CoolDownMax = csv.GetFloat(++col);
			AI_HandUP_Prob = csv.GetInt(++col);

			AI_SuperDefHpLoProb = csv.GetInt(++col);	
			AI_SuperDefHpHiProb = csv.GetInt(++col);	
			AI_SuperDefHpLo = csv.GetInt(++col);	
			AI_SuperDefHpHi = csv.GetInt(++col);	

			AI_SuperAttHpLoProb = csv.GetInt(++col);	
			AI_SuperAttHpHiProb = csv.GetInt(++col);	
			AI_SuperAttHpLo = csv.GetInt(++col);	
			AI_SuperAttHpHi = csv.GetInt(++col);

			AI_MissMinCap = csv.GetInt(++col);
			AI_MissMaxCap = csv.GetInt(++col);
		}

		/// <summary>
		/// Returns the probabiliy of instant attack given the attack counters
		/// The difference of the attack counters is scaled by a multiplier
		/// </summary>
		/// <returns>int probability value</returns>
		public int InstantProb(int myAttacks, int otherAttacks)
		{
			// Positive when the opponent has attacked more. Example: otherAttacks 5, myAttacks 2
			// and multiplier 10 give 3 × 10 = 30; when myAttacks is higher the result is negative,
			// and nothing is clamped.
			int ratio = otherAttacks - myAttacks;
			int delta = ratio * AI_InstantAttackMul;
			return delta;
		}

		public bool InstantAttack(int myAttacks, int otherAttacks, int d100)
		{		
			// The roll passes when it is at or below the probability, so a probability of 30
			// accepts rolls up to 30.
			if(d100 <= InstantProb(myAttacks, otherAttacks))
				return true;
			return false;
		}

		public int GetSuperAttackProb(Fighter fighter)
		{
			// Energy at or below the low bound, or at or above the high bound, maps straight to
			// that bound's probability; only values strictly between them are interpolated.
			int hp = fighter.att1Energy.current;
			if(hp <= AI_SuperAttHpLo)
				return AI_SuperAttHpLoProb;
			else if(hp >= AI_SuperAttHpHi)
				return AI_SuperAttHpHiProb;
			// Integer math truncates. Example: bounds 20 and 80, probabilities 10 and 70, energy
			// 50 gives 10 + 60 × 30 / 60 = 40. The delta check keeps the division from dividing by
			// zero.
			int delta = AI_SuperAttHpHi - AI_SuperAttHpLo;	
			if(delta > 0)
				return AI_SuperAttHpLoProb + (AI_SuperAttHpHiProb - AI_SuperAttHpLoProb) * (hp-AI_SuperAttHpLo) / delta;
			return AI_SuperAttHpLoProb;
		}

		public int GetSuperDefenseProb(Fighter fighter)
		{
			// Same scheme as GetSuperAttackProb, but driven by def1Energy and the SuperDef bounds
			// and probabilities.
			int hp = fighter.def1Energy.current;
			if(hp <= AI_SuperDefHpLo)
				return AI_SuperDefHpLoProb;
			else if(hp >= AI_SuperDefHpHi)
				return AI_SuperDefHpHiProb;
			int delta = AI_SuperDefHpHi - AI_SuperDefHpLo;
			if(delta > 0)
				return AI_SuperDefHpLoProb + (AI_SuperDefHpHiProb - AI_SuperDefHpLoProb) * (hp-AI_SuperDefHpLo) / delta;
			return AI_SuperDefHpLoProb;
		}
				
		public float GetMoveTime(float val, int opponentAttEnergy)
		{
			float vmin;
			float vmax;

			// Bands are tested from THR1 downward with strict greater-than, so they partition only
			// when THR1 > THR2 > THR3; energy equal to a threshold falls into the band below, and
			// anything at or below THR3 uses the THR4 range.
			if(opponentAttEnergy > AI_MIN_TIME_THR1)
			{
				vmin = AI_MIN_TIME_THR1_MIN;
				vmax = AI_MIN_TIME_THR1_MAX;
			}
			else
			if(opponentAttEnergy > AI_MIN_TIME_THR2)
			{
				vmin = AI_MIN_TIME_THR2_MIN;
				vmax = AI_MIN_TIME_THR2_MAX;
			}
			else
			if(opponentAttEnergy > AI_MIN_TIME_THR3)
			{
				vmin = AI_MIN_TIME_THR3_MIN;
				vmax = AI_MIN_TIME_THR3_MAX;
			}
			else
			{
				vmin = AI_MIN_TIME_THR4_MIN;
				vmax = AI_MIN_TIME_THR4_MAX;
			}
			// Mathf.Lerp clamps val to 0..1, so val 0.5 in a 1.0 to 3.0 band gives 2.0 and val 2
			// gives 3.0.
			return Mathf.Lerp(vmin, vmax, val);
		}
	}
}
