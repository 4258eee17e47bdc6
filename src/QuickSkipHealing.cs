using UnityEngine;
using System;

/// <summary>
/// Handles the quick heal of an injured character. QuickHeal stores the character, works out the
/// completion percent and gem cost, and opens the skip dialog with this object as its delegate. The
/// dialog then calls OnSkip to pay gems, OnReduce to watch an ad for a fixed time reduction, or
/// OnCompleted or OnCancel, which clear the stored character. The cost, percent and unlock time
/// computed at open are reused in the request sent to the server.
/// </summary>
public class QuickSkipHealing : MonoBehaviour, QuickSkipDelegate
{
    /// <summary>
    /// Character being healed; it must stay set while the purchase or ad callbacks run.
    /// </summary>
    private Character toUnlock = null;

    private int completePercent;
    private float remainingTime;
    private VirtualCurrency.Credits unlockCost;
    /// <summary>
    /// Moment the percent was computed; sent with the heal request so it matches the quoted price.
    /// </summary>
    private DateTime unlockTime;
    private int timeReduction;

    public void QuickHeal(Character character)
    {
        toUnlock = character;

        CalcQuickCost();

        Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_INJURIES", "QuickView", toUnlock.Weight, toUnlock.InjurySeverity);

        ShowDialog();
    }

    /// <summary>
    /// Percent is the span from now to recovery as a share of the span from injury start to
    /// recovery, rounded up; for example 30 of 120 minutes gives 25. With no recovery time set it
    /// is 100.
    /// </summary>
    void QuickPercent()
    {
        unlockTime = ChallengeClient.Now;
        if (toUnlock.InjuryRecovery > DateTime.MinValue)
        {
            remainingTime = DateTimeUtils.DeltaSeconds(toUnlock.InjuryRecovery, unlockTime);
            float totalTime = DateTimeUtils.DeltaSeconds(toUnlock.InjuryRecovery, toUnlock.InjuryStart);
            completePercent = Mathf.CeilToInt(100.0f * remainingTime / totalTime);
        }
        else
        {
            completePercent = 100;
        }
    }

    void CalcQuickCost()
    {
        QuickPercent();

        int baseCost = Singleton<GameDatabase>.Instance.Injuries.GetHealCost(toUnlock.Weight, toUnlock.InjurySeverity, toUnlock.level);
        int reduction = Singleton<GameDatabase>.Instance.QuickSkipReduction.GetHealingReduction(toUnlock.Weight, completePercent);

        unlockCost.coins = 0;
        // Gems are the base cost scaled by the reduction percent, rounded up; base 40 at 25 gives
        // 10. Coins are never charged.
        unlockCost.gems = MathUtils.CeilIntDiv(baseCost * reduction, 100);

        timeReduction = Singleton<GameDatabase>.Instance.Injuries.GetQuickSkip(toUnlock.Weight, toUnlock.InjurySeverity);
    }

    public void OnSkip()
    {
        // The server request goes out only after the purchase step succeeds, and sends LastPrice
        // rather than unlockCost.
        GameActivities.BeginPurchase(unlockCost, () =>
        {
            ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/me/character/heal/now");
            cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
            cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
            cmd.SetArg("character_id", toUnlock.id);
            cmd.SetArg("percent", completePercent);
            cmd.SetArg("unlock_time", DateTimeUtils.ToTimeStamp(unlockTime));
            cmd.Send();

            cmd.OnComplete += (obj) =>
            {
                // The local heal and cost application happen only once the server completes the
                // command.
                GameActivities.ApplyPriceCost("QuickSkipInjuries", toUnlock.Weight + toUnlock.InjurySeverity);
                Analytics.SendDesignEvent(Analytics.EventArea.GP, VirtualCurrency.ConvertToCoins(unlockCost.gems), "BOXER_INJURIES", "QuickBuy", toUnlock.Weight, toUnlock.InjurySeverity);
                toUnlock.Heal();
            };
        });
    }

    public void OnReduce()
    {
        AdsManager.ShowTag(AdsManager.TAG_QUICKSKIP);

        // AdsClosed removes itself after one call, so each OnReduce handles exactly one ad close.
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

    void ShowDialog()
    {
        GameObject dialog = Shorcuts.GetQuickSkipDialog();
        QuickSkipDialog skipDialog = dialog.GetComponent<QuickSkipDialog>();

        skipDialog.SetInfo(toUnlock.InjuryRecovery, unlockTime, TextManager.GetText("TXT_popup_heal"), TextManager.GetText("TXT_heal"), unlockCost.gems, timeReduction);
        skipDialog.skipDelegate = this;

        // Now open dialog...
        UIManager.ShowPopup(dialog);
    }

    private void AdsClosed()
    {
        // The injury time is reduced locally and on the server only when the video was watched to
        // completion.
        if (AdsManager.IsVideoCompleted())
        {
            toUnlock.ReduceInjuryTime(timeReduction);

            ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/me/character/heal/reduce");
            cmd.SetArg("character_id", toUnlock.id);
            cmd.SetArg("reduce_time", timeReduction);
            cmd.Send();

            // Request video for future use
            AdsManager.Prefetch(AdsManager.TAG_QUICKSKIP);

            Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_INJURIES", "QuickBuyAds", toUnlock.Weight, toUnlock.InjurySeverity);
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", "Vungle", "QuickSkip");
        }

        SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= AdsClosed;
    }
}
