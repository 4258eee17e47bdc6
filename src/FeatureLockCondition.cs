/*
 * Makes a button active only once its game feature is unlocked, and shows or hides a lock sprite
 * to match. When the feature is still locked, it gives a tip saying how many more arena wins are
 * needed. Condition and GetTipMessage each read the unlock state from player data separately.
 */
using UnityEngine;

public class FeatureLockCondition : ButtonActiveCondtion
{
    public GameFeature feature;

    public UISprite imgLock;

    protected override bool Condition()
    {
        // Until the tutorial is completed, the lock icon is hidden and the button counts as
        // inactive, whatever the unlock state.
        if (!Singleton<PlayerData>.Instance.Tutorial.Completed)
        {
            this.imgLock.gameObject.SetActive(false);
            return false;
        }
        bool unlocked = Singleton<PlayerData>.Instance.Features.IsUnlocked(this.feature);
        this.imgLock.gameObject.SetActive(!unlocked);
        return unlocked;
    }

    protected override string GetTipMessage()
    {
        bool unlocked = Singleton<PlayerData>.Instance.Features.IsUnlocked(this.feature);
        bool tutorialInProgress = SingletonMonobehavior<global::Tutorial>.Instance.TutorialInProgress;
        // No tip is given while a tutorial is running or once the feature is unlocked; this
        // returns null, not an empty string.
        if (tutorialInProgress || unlocked)
        {
            return null;
        }
        if (this.feature == GameFeature.BETTING)
        {
            // e.g. 10 required minus 7 arena wins gives 3.
            int winsNeeded = Singleton<GameDatabase>.Instance.Configuration.bettingUnlockVictories - Singleton<PlayerData>.Instance.Stats.GetTotalArenaWins();
            return TextManager.GetFormattedText("TXT_feature_locked", new object[]
            {
                winsNeeded
            });
        }
        if (this.feature == GameFeature.MARKET)
        {
            // Works like the betting case, but uses the market threshold.
            int winsNeeded = Singleton<GameDatabase>.Instance.Configuration.marketUnlockVictories - Singleton<PlayerData>.Instance.Stats.GetTotalArenaWins();
            return TextManager.GetFormattedText("TXT_feature_locked", new object[]
            {
                winsNeeded
            });
        }
        // Only BETTING and MARKET have tip text; any other locked feature logs an error and
        // returns an empty string.
        DbgUtil.Error("Invalid feature unlocked", new object[0]);
        return string.Empty;
    }
}
