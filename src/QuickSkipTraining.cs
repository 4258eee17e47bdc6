using System;
using UnityEngine;

/// <summary>
/// Unlocks a minigame in its cooldown early, either by paying gems in proportion to the share of
/// the cooldown still left (the minigame's quick-skip price for the whole of it), or by watching a
/// rewarded video that shortens the cooldown by the minigame's quickskipads seconds.
/// </summary>
public class QuickSkipTraining : MonoBehaviour, QuickSkipDelegate
{
	TrainingActivity toUnlock;
	MinigameStatus status;
	Action onUnlocked;
	int completePercent;
	VirtualCurrency.Credits unlockCost;
	DateTime unlockTime;

	public void QuickSkipMinigame(TrainingActivity info, MinigameStatus minigameStatus, Action onSuccess)
	{
		toUnlock = info;
		status = minigameStatus;
		onUnlocked = onSuccess;
		unlockTime = ChallengeClient.Now;
		// Share of the cooldown left, rounded up: 30 minutes left of 2 hours gives 25.
		completePercent = MathUtils.PercentLeft(DateTimeUtils.DeltaSeconds(status.nextAvailableDate, unlockTime), info.miniParams.recovery_time);
		unlockCost.coins = 0;
		unlockCost.gems = MathUtils.CeilIntDiv(info.QuickCost.gems * completePercent, 100);

		GameObject dialog = Shorcuts.GetQuickSkipDialog();
		QuickSkipDialog quick = dialog.GetComponent<QuickSkipDialog>();
		quick.SetInfo(status.nextAvailableDate, unlockTime,
			TextManager.GetFormattedText("TXT_training_quick_unlock", TextManager.GetText(info.activity_id)),
			TextManager.GetText("TXT_quickskip_unlocknow"), unlockCost.gems, info.QuickSkipAds);
		quick.skipDelegate = this;
		UIManager.ShowPopup(dialog, false);
	}

	public void OnSkip()
	{
		TrainingActivity info = toUnlock;
		Action done = onUnlocked;
		GameActivities.BeginPurchase(unlockCost, delegate {
			Singleton<MiniGameManager>.Instance.QuickSkipMinigame(CharacterManager.CurrentCharacter(), info, completePercent, unlockTime);
			done();
		});
	}

	public void OnReduce()
	{
		AdsManager.ShowTag(AdsManager.TAG_QUICKSKIP, null);
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed += AdsClosed;
	}

	public void OnCompleted()
	{
		toUnlock = null;
	}

	public void OnCancel()
	{
		toUnlock = null;
	}

	void AdsClosed()
	{
		if (AdsManager.IsVideoCompleted() && status != null) {
			status.nextAvailableDate = status.nextAvailableDate.AddSeconds(-toUnlock.QuickSkipAds);
			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, string.Format("/minigames/{0}/reduce", toUnlock.id));
			cmd.SetArg("character", CharacterManager.CurrentCharacter().id);
			cmd.SetArg("reduce_time", toUnlock.QuickSkipAds);
			cmd.Send();
			AdsManager.Prefetch(AdsManager.TAG_QUICKSKIP);
		}
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= AdsClosed;
	}
}
