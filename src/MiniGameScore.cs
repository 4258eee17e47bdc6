/*
 * Scores a series of timed hits. Each response time is cut to hundredths of a second and ranked
 * against four thresholds, and the rank adds its point value and raises its counter; a miss counts
 * toward the total without points. The mean points per target, compared with three completion
 * percentages, give the overall rank, which picks the multiplier for the stat gains written to the
 * results. InitParameters replaces the defaults and derives per-rank points from the percentages.
 */
using System;
using UnityEngine;

[Serializable]
public class MiniGameScore
{
	int targetPerfectHit;
	int targetGoodHit;
	int targetNormalHit;
	int targetPoorHit;

	int totalPoint;

	int targetHit;
	int targetMiss;

	public int gameCompletedNormal = 25;
	public int gameCompletedGood = 50;
	public int gameCompletedPerfect = 75;

	/// <summary>
	/// Thresholds are in hundredths of a second, so the defaults mean 0.90, 1.20, 1.50 and 1.75 s.
	/// </summary>
	public int threshold_Perfect = 90;
	public int threshold_Good = 120;
	public int threshold_Normal = 150;
	public int threshold_Poor = 175;

	private int perfectHitPoint = 100;
	private int goodHitPoint = 80;
	private int normalHitPoint = 60;
	private int poorHitPoint = 30;

	public int PerfectHit { get {return targetPerfectHit; } }
	public int GoodHit {get {return targetGoodHit; } }
	public int NormalHit{ get {return targetNormalHit; } }
	public int PoorHit {get {return targetPoorHit; } }
	public int Points{ get {return totalPoint; } }
	public int Hits {get {return targetHit; } }
	public int Misses {get {return targetMiss; } }
	public int Total { get { return targetHit + targetMiss; } }

	public void Reset() {
		targetPerfectHit = 0;
		targetGoodHit = 0;
		targetNormalHit = 0;
		targetPoorHit = 0;
		targetHit = 0;
		totalPoint = 0;
		targetHit = 0;
		targetMiss = 0;
	}

	/// <summary>
	/// Average points per target scaled by 0.01: one hit worth 100 and one miss give 100 * 0.01 / 2
	/// = 0.5.
	/// </summary>
	public float MeanRankValue()
	{
		int total = targetHit + targetMiss;

		if (total > 0)
		{

			return ((float)totalPoint * .01f)/total;
			   
		}
		else
		{
			return 0;
		}

	}

	public void InitParameters(MiniGameParameters parameters) {
		threshold_Perfect 			= parameters.thr_perfect;
		threshold_Good 				= parameters.thr_good;
		threshold_Normal 			= parameters.thr_normal;
		threshold_Poor 				= parameters.thr_bad;

		gameCompletedPerfect		= parameters.percent_perfect;
		gameCompletedGood 			= parameters.percent_good;
		gameCompletedNormal 		= parameters.perc_normal;
		
		// Each value sits between neighbouring percentages: 75/50/25 give perfect (100+75)/2 = 87,
		// good 62, normal 37 and poor 25*3/4 = 18, with integer division dropping fractions.
		perfectHitPoint 			= (100 + parameters.percent_perfect)/2;
		goodHitPoint 				= (parameters.percent_perfect + parameters.percent_good)/2;
		normalHitPoint 				= (parameters.percent_good + parameters.perc_normal)/2;
		poorHitPoint 				= parameters.perc_normal * 3 / 4;
	}

	public QTERank MeanRank(){
		int total = targetHit + targetMiss;
		if (total > 0) {
			// Integer division: 250 points over 4 targets gives 62, which with the defaults
			// 25/50/75 ranks Good.
			int mean = totalPoint / total;
			if (mean < gameCompletedNormal) {
				return QTERank.Bad;
			} else if (mean < gameCompletedGood) {
				return QTERank.Normal;
			} else if (mean < gameCompletedPerfect) {
				return QTERank.Good;
			} else {
				return QTERank.Perfect;
			}
		} else {
			return QTERank.Null;
		}
	}

	public QTERank ComputeHitRank(float responseTime) {
		// Convert to hundredths of a second
		int t = Mathf.FloorToInt(responseTime * 100);

		if (t <= threshold_Perfect) {
			return QTERank.Perfect;
		} else if ( t <= threshold_Good) {
			return QTERank.Good;
		} else if (t <= threshold_Normal) {
			return QTERank.Normal;
		} else if (t <= threshold_Poor) {
			return QTERank.Bad;
		} else {
			return QTERank.Null;
		}
	}

	public int AddPoints(QTERank rank) {
		int points = 0;
		
		switch (rank) {
			case QTERank.Perfect:
				targetPerfectHit ++;
				points = perfectHitPoint;
				break;
			case QTERank.Good:
				targetGoodHit ++;
				points = goodHitPoint;
				break;
			case QTERank.Normal:
				targetNormalHit ++;
				points = normalHitPoint;
				break;
			case QTERank.Bad:
				targetPoorHit ++;
				points = poorHitPoint;
				break;
			default:
				break;
		}

		// Every rank except Null counts as a hit, Bad included; Null adds no points and counts as
		// a miss.
		if ( rank != QTERank.Null) {
			targetHit ++;
		} else {
			targetMiss ++;
		}

		totalPoint += points;
		return points; 
	}

	public int UpdateScore( float responseTime) {
		QTERank rank = ComputeHitRank(responseTime);
		return AddPoints(rank);
	}

	public void ComputeXpAndGains(MiniResults results, TrainingActivity gameInfo) {
		
		QTERank q = MeanRank();
		int gainMultiplier = 0;
		switch (q) {
		case QTERank.Bad: 
			gainMultiplier = 100 + gameInfo.miniParams.poorMultiplier;
			break;
		case QTERank.Normal: 
			gainMultiplier = 100 + gameInfo.miniParams.normalMultiplier;	
			break;
		case QTERank.Good: 
			gainMultiplier = 100 + gameInfo.miniParams.goodMultiplier;	
			break;
		case QTERank.Perfect: 
			gainMultiplier = 100 + gameInfo.miniParams.perfectMultiplier;	
			break;
		// No hits and no misses give Null and a zero multiplier, so every gain is written as 0.
		case QTERank.Null: 
		default:
			gainMultiplier = 0;
			break;
		}

		Character selectedChar = CharacterManager.CurrentCharacter();
		int trainingMultiplier = Singleton<GameDatabase>.Instance.TrainingMultipliers.GetGainMultiplier(selectedChar.Weight,selectedChar.trainingLevel);
		
		foreach (var gains in gameInfo.gains) {
			// Both multipliers are percentages, hence the division by 10000: a gain of 10 with
			// training multiplier 120 and rank multiplier 120 gives 144000 / 10000 = 14.
			int val = (gains.Value * trainingMultiplier * gainMultiplier)/10000;
			results.statsGains[gains.Key] = val;
		}
	}

	public void WriteResults (MiniResults results) {

		results.perfectShots = targetPerfectHit;
		results.goodShots = targetGoodHit;
		results.poorShots = targetPoorHit;
		results.hits = targetHit;
		results.misses = targetMiss;

		results.energyRestored = 0;
		results.performance = MeanRank();
	}
}
