/*
 * Launches a flying bonus icon from spawnPosition to endPosition whose action credits coins, gems
 * or a stat to target, returning the DOTween Sequence for chaining. Each method returns null when
 * gain is zero or less, so callers must check before using the result.
 */
using System;
using DG.Tweening;
using UnityEngine;
using DIVVY;

public class PlayBonusAnimation : MonoBehaviour {

	public enum BonusType {
		COINS,
		GEMS,
		STAT
	}

	public Transform spawnPosition;
	public Transform endPosition;
	public GameObject target;

	public Sequence PlayCoinsGain(int gain) {
		if (gain > 0) {
			return BonusAnimations.Instance.SpawnBonus(
					"ico_coins", 
					false, 
					spawnPosition.position, 
					endPosition.position, 
					BonusAnimations.BonusAction.CreateCreditsGainAction(gain, VirtualCurrency.Type.Coins, target), 
					true);
		}
		return null;
	}

	public Sequence PlayGemsGain(int gain) {
		if (gain > 0) {
			return BonusAnimations.Instance.SpawnBonus(
					"ico_dollars", 
					false, 
					spawnPosition.position, 
					endPosition.position, 
					BonusAnimations.BonusAction.CreateCreditsGainAction(gain, VirtualCurrency.Type.Gems, target), 
					true);
		}
		return null;
	}

	public Sequence PlayStatGain(string statName, int gain) {
		if(gain > 0) {
			return BonusAnimations.Instance.SpawnBonus(
					CharacterAttributes.stats_icons[statName], 
					true, 
					spawnPosition.position, 
					endPosition.position, 
					BonusAnimations.BonusAction.CreateStatGainAction(gain, statName, target), 
					true);
		}
		return null;
	}

}
