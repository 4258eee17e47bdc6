/*
 * Offers ways to shorten the wait for the next betting. If the wait is already over, Show asks
 * BettingManager for a new betting straight away. Otherwise it works out the gem price and the ad
 * time reduction, then opens the quick-skip dialog with this object as its delegate. The dialog
 * calls back OnSkip to buy an unlock, OnReduce to watch an ad, or OnCompleted. After an ad closes,
 * AdsClosed applies the reduction locally, posts it to the server, prefetches the next ad and
 * raises onClosed when the video was completed. It unsubscribes from onAdClosed in either case.
 */
using UnityEngine;

public class QuickSkipBetting : MonoBehaviour, QuickSkipDelegate
{
	public System.Action onClosed;

	private TimerHelper helper;
	private bool closing = false;
	private bool loading = false;

	private VirtualCurrency.Credits unlockCost;
	private int completePercent;
	private System.DateTime unlockTime;
	private int timeReduction;

	public void OnSkip()
	{
		// The unlock runs inside the callback given to BeginPurchase, using the percent and time
		// captured by CalcQuickCost.
		GameActivities.BeginPurchase(unlockCost, delegate 
		{
			// Unlock the betting.
			Singleton<BettingManager>.Instance.Unlock(completePercent, unlockTime);
		});
	}

	public void OnReduce()
	{
		AdsManager.ShowTag("606106bf", null);
		// AdsClosed removes this handler itself when the ad closes.
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed += AdsClosed;
	}

	public void OnCompleted()
	{
		// When completed, we don't know whether new betting was created or not.
		// Just ask to BettingManager.
		Singleton<BettingManager>.Instance.AskNew();
	}

	public void OnCancel()
	{
	}

	public void Show()
	{
		if (Singleton<BettingManager>.Instance.GetRemainingTimeBeforeNewBetting() <= 0)
		{
			Singleton<BettingManager>.Instance.AskNew();
		}
		else
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET_QUICK", "View" );
			CalcQuickCost();
			ShowDialog();
		}
	}

	private void CalcQuickCost()
	{
		completePercent = Singleton<BettingManager>.Instance.Betting.GetRemainingTimePercent();
		// unlockTime is captured together with the price, so Unlock later receives the moment the
		// cost was quoted.
		unlockTime = ChallengeClient.Now;
		int reduce = Singleton<GameDatabase>.Instance.QuickSkipReduction.GetBettingReduction(completePercent);
		unlockCost.coins = 0;
		// The full unlock gem price is scaled by reduce/100 and rounded up: 30 gems at 50 gives
		// ceil(1500/100) = 15, and at 33 gives ceil(990/100) = 10.
		unlockCost.gems = MathUtils.CeilIntDiv(Singleton<GameDatabase>.Instance.Configuration.bettingUnlock.gems * reduce, 100);
		timeReduction = Singleton<GameDatabase>.Instance.Configuration.bettingQuickSkipAds;
	}

	private void ShowDialog()
	{
		GameObject dialog = Shorcuts.GetQuickSkipDialog();
		QuickSkipDialog quickSkipDialog = dialog.GetComponent<QuickSkipDialog>();
		quickSkipDialog.SetInfo(Singleton<BettingManager>.Instance.Betting.unlockDate, unlockTime,
								TextManager.GetText("TXT_betting_check_more"), TextManager.GetText("TXT_quickskip_unlocknow"),
								unlockCost.gems, timeReduction);
		quickSkipDialog.skipDelegate = this;
		UIManager.ShowPopup(dialog, false);
	}

	private void AdsClosed()
	{
		// Only a fully watched video earns the time reduction.
		if (AdsManager.IsVideoCompleted())
        {
            // Decrease the betting time
            Singleton<BettingManager>.Instance.Betting.ReduceUnlockTime(timeReduction);

            // The server receives the same reduction that was just applied locally.
            ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/betting/reduce");
            cmd.SetArg("reduce_time", timeReduction);
            cmd.Send();

            AdsManager.Prefetch("606106bf");

			Analytics.SendValueEvent(Analytics.EventArea.GP, "BET_QUICK", "BuyAds");
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", "Vungle", "QuickSkip");

			if (onClosed != null)
			{
            	onClosed();
			}
		}
        SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= AdsClosed;
	}
}
