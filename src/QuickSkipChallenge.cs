/*
 * Offers to end a challenge's lock early. SkipChallengeLock computes the share of lock time still
 * left and a gem price, then opens the quick-skip dialog with this object as its delegate. The
 * dialog calls OnSkip to buy the unlock, OnReduce to watch an ad that cuts the lock time, or
 * OnCompleted or OnCancel to drop the challenge. The callbacks reuse the challenge, percent, time
 * and price stored when the dialog opened.
 */
using UnityEngine;
using System;

public class QuickSkipChallenge : MonoBehaviour, QuickSkipDelegate {
	Challenge toUnlock;
	int completePercent;
	float remainingTime;
	VirtualCurrency.Credits unlockCost;
	DateTime unlockTime;
	int timeReduction;

	public void SkipChallengeLock(Challenge challenge) {
		toUnlock = challenge;
		CalcQuickCost();
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "FIGHT_QUICK", "QuickView", challenge.Player.Weight, challenge.Description.stars);
		ShowDialog();
	}
	
	void QuickPercent() {
		unlockTime = ChallengeClient.Now;
		DateTime end = toUnlock.UnlockDate;
		if (end > DateTime.MinValue) {
			remainingTime = DateTimeUtils.DeltaSeconds(end, unlockTime);
			float duration = DateTimeUtils.DeltaSeconds(end, toUnlock.UnlockStart);
			// The percent comes from the ratio of the two deltas, rounded up: 1800 against 3600
			// seconds gives 50. An unset unlock date counts as 100.
			completePercent = Mathf.CeilToInt(100 * remainingTime / duration);
		} else {
			completePercent = 100;
		}	
		timeReduction = toUnlock.Description.quickSkipAds;
	}

	void CalcQuickCost() {
		QuickPercent();
		VirtualCurrency.Credits baseCost = toUnlock.QuickCost;
		Character boxer = CharacterManager.CurrentCharacter();
		int boxerModifier = Singleton<GameDatabase>.Instance.QuickSkipMultipliers.GetChallengeMultiplier(boxer.Weight, boxer.level);
		int percModifier = Singleton<GameDatabase>.Instance.QuickSkipReduction.GetChallengeReduction(boxer.Weight, completePercent);
		unlockCost.coins = 0;
		// Gems are the base cost times the boxer multiplier times the reduction, divided by 10000
		// and rounded up. For example, 20 × 150 × 50 = 150000 gives 15 gems.
		unlockCost.gems = MathUtils.CeilIntDiv(baseCost.gems * boxerModifier * percModifier, 10000, 1);
	}

	public void OnSkip() {
		GameActivities.BeginPurchase(unlockCost, delegate {
			// Runs as the purchase callback. It passes the percent and time captured when the
			// dialog opened, not values recomputed now.
			Singleton<ChallengeManager>.Instance.QuickUnlock(toUnlock, completePercent, unlockTime);
			Analytics.SendValueEvent(Analytics.EventArea.GP, "FIGHT_QUICK", "QuickBuy", toUnlock.Player.Weight, toUnlock.Description.stars);
		});
	}

	public void OnReduce() {
		AdsManager.ShowTag("606106bf", null);
		// AdsClosed removes this handler again, whether or not the video was completed.
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed += AdsClosed;
	}

	public void OnCompleted() {
		toUnlock = null;
	}

	public void OnCancel() {
		toUnlock = null;
	}

	void ShowDialog() {
		string challengeName = TextManager.GetText(toUnlock.Description.id);
		var uiDialog = Shorcuts.GetQuickSkipDialog();
		QuickSkipDialog quick = uiDialog.GetComponent<QuickSkipDialog>();
		quick.SetInfo(toUnlock.UnlockDate, unlockTime, 
			TextManager.GetFormattedText("TXT_challenge_quick_unlock", challengeName),
			TextManager.GetText("TXT_quickskip_unlocknow"), unlockCost.gems, timeReduction);
		quick.skipDelegate = this;
		UIManager.ShowPopup(uiDialog, false, null);
	}

	private void AdsClosed() {
		// Only a fully watched video shortens the lock locally, reports the reduction to the
		// server and prefetches the next ad.
		if (AdsManager.IsVideoCompleted()) {
			toUnlock.ReduceLockTime(timeReduction);
			var command = new ChallengeCommand(HttpVerb.Post, "/challenges/arena/quick_reduce");
			command.SetArg("character_id", toUnlock.Player.id);
			command.SetArg("challenge_id", toUnlock.ChallengeId);
			command.SetArg("reduce_time", timeReduction);
			command.Send();
			AdsManager.Prefetch("606106bf");
			Analytics.SendValueEvent(Analytics.EventArea.GP, "FIGHT_QUICK", "QuickBuyAds", toUnlock.Player.Weight, toUnlock.Description.stars);
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", "Vungle", "QuickSkip");
		}
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= AdsClosed;
	}
}
