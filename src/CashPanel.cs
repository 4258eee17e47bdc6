/*
 * Keeps the coin and gem counters in the top bar in step with the player's credits. On Start it
 * shows the current totals without animation and listens for credit changes. Each change or bonus
 * action spawns a popup with the formatted amount next to the matching label and starts a counting
 * animation toward the stored total. The two CurrencyFx counters are plain serializable objects,
 * so this component's Update is what advances them each frame. Clicking either counter opens the
 * credits shop for that currency unless a tutorial is running.
 */
using UnityEngine;

public class CashPanel : MonoBehaviour, EventPublisher.Listener
{
    public GameObject coinsBtn;
    public GameObject bucksBtn;

    public Vector3 coinsPopupOffset;
    public Vector3 bucksPopupOffset;

    public CurrencyFx coinsFx;
    public CurrencyFx gemsFx;

    public bool testAnim;
    public int testStartCoins;
    public int testEndCoins;
    public bool testGems;

    public PopupSpawner spawner;

    public void Start()
    {
        UIEventListener.Get(bucksBtn).onClick  = (go)=>{ShowPopup("gems");};
        UIEventListener.Get(coinsBtn).onClick  = (go)=>{ShowPopup("coins");};
        EventPublisher.Register(this, new GameEvent[]{GameEvent.CREDITS_CHANGED});
        Refresh();
    }

    public void OnDestroy()
    {
        EventPublisher.Unregister(this);
    }

    private void Refresh()
    {
        coinsFx.SetCurrentValue(Singleton<PlayerData>.Instance.Credits.Coins);
        gemsFx.SetCurrentValue(Singleton<PlayerData>.Instance.Credits.Gems);
    }

    private void UpdateCoins(int amount)
    {
        // The label's world position is converted into the spawner's local space so the popup
        // lands over the coin label, shifted by coinsPopupOffset.
        Vector3 posInSpawner = spawner.transform.InverseTransformPoint(coinsFx.label.transform.position) + coinsPopupOffset;
        spawner.Spawn(posInSpawner, UITools.FormatRelValue(amount)); 
        // The target is read from PlayerData, so the stored total must already include the amount
        // when this runs.
        coinsFx.StartAnim(Singleton<PlayerData>.Instance.Credits.Coins);
    }

    private void UpdateBucks(int amount)
    {
        Vector3 posInSpawner = spawner.transform.InverseTransformPoint(gemsFx.label.transform.position) + bucksPopupOffset;
        spawner.Spawn(posInSpawner, UITools.FormatRelValue(amount)); 
        gemsFx.StartAnim(Singleton<PlayerData>.Instance.Credits.Gems);
    }

    public void ShowPopup(string currency)
    {
        // Blocked while this panel is hidden or while either tutorial is in progress.
        if (gameObject.activeInHierarchy && !SingletonMonobehavior<Tutorial>.Instance.TutorialInProgress 
               && !Singleton<BettingManager>.Instance.IsTutorialRunning)
        {
            UIManager.Context.SetString("CreditShopFrom", "moneyshop"); 
		    Shorcuts.GoToCreditsShop(currency);
        }
    }

    private void Update()
    {
        // Inspector toggle: it replays one animation from testStartCoins to testEndCoins, then
        // clears itself so it fires only once.
        if(testAnim)
        {
            testAnim = false;
            if(testGems)
            {
                gemsFx.SetCurrentValue(testStartCoins);
                // Stores testEndCoins in the player's credits through Initialize, so StartAnim
                // reads it back as the target.
                Singleton<PlayerData>.Instance.Credits.Initialize(0, testEndCoins);
                UpdateBucks(testEndCoins-testStartCoins);
            }
            else
            {
                coinsFx.SetCurrentValue(testStartCoins);
                Singleton<PlayerData>.Instance.Credits.Initialize(testEndCoins, 0);
                UpdateCoins(testEndCoins-testStartCoins);
            }
        }

        // Runs every frame; each counter does nothing unless an animation is active.
        coinsFx.Update();
        gemsFx.Update();
    }

    public void OnPublisherEvent(GameEvent eventID, params object [] param)
    {
        // The event payload has the currency name in param[0] and the amount in param[1]. Any name
        // other than "coins" is treated as gems.
        string type = param[0] as string;
        int amount = (int)param[1];
        if(type == "coins")
        {
            UpdateCoins(amount);
        }
        else
        {
            UpdateBucks(amount);
        }
    }

    public void OnCoinsGainAction(BonusAnimations.BonusAction action)
    {
        UpdateCoins(action.actionGain);
    }

    public void OnGemsGainAction(BonusAnimations.BonusAction action)
    {
        UpdateBucks(action.actionGain);
    }

}
