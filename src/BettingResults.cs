/*
 * Shows the outcome of the running bet and settles it. RefreshContents fills both fighters' names
 * and portraits, marks the winner, and shows either the won coins with the redeem button or a loss
 * with the proceed button, then plays a win or lose jingle. Both buttons run OnProceed, which
 * updates stats, credits any gain and sends CompleteBet; its reply clears the bet in
 * BettingManager and goes back one view.
 */
using UnityEngine;

public class BettingResults : MonoBehaviour
{
    public GameObject btnProceed;
    public GameObject btnRedeem;
    public GameObject figher1;
    public GameObject figher2;
    public GameObject figher1Head;
    public GameObject figher2Head;
    public GameObject wonCoins;
    public GameObject txtPageTitle;
    public GameObject txtTitle;
    public GameObject txtResult;
    /// <summary>
    /// Blocks repeated OnProceed clicks until the next RefreshContents clears it.
    /// </summary>
    private bool proceeding;
    void Start()
    {
        btnProceed.AddComponent<UIEventListener>().onClick = (a) => OnProceed();
        btnRedeem.AddComponent<UIEventListener>().onClick = (a) => OnProceed();
    }

    // Populate the data
    private void RefreshContents()
    {
        // Expects a running activity; the screen is only useful after a bet has results.
        BetActivity bet = Singleton<BettingManager>.Instance.Activity;
        proceeding = false;
        UITools.SetLocalizedText(txtTitle, "TXT_betting_results");
        UITools.SetCharacterName2Row(figher1.transform, "txt_name", bet.fighter1.Name, bet.fighter1.Alias);
        UITools.SetCharacterName2Row(figher2.transform, "txt_name", bet.fighter2.Name, bet.fighter2.Alias);
        // Each fighter is marked winner according to which corner actually won.
        UITools.SetActive(figher1Head.transform, "winner", bet.winner == bet.fighter1.id);
        UITools.SetActive(figher2Head.transform, "winner", bet.winner == bet.fighter2.id);
        figher1Head.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(bet.fighter1.customization);
        figher2Head.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(bet.fighter2.customization);
        // A gain of zero or less is shown as a loss.
        if (bet.gain > 0)
        {
            UITools.SetLocalizedText(txtResult, "TXT_bet_won");
            wonCoins.SetActive(true);
            UITools.SetLabelIncrement(wonCoins, bet.gain);
            btnProceed.SetActive(false);
            btnRedeem.SetActive(true);
        }
        else
        {
            btnProceed.SetActive(true);
            btnRedeem.SetActive(false);
            UITools.SetLocalizedText(txtResult, "TXT_bet_lose");
            wonCoins.SetActive(false);
        }
        GameObject.Find("JukeBox").GetComponent<JukeBox>().PlayJingle(bet.gain > 0);
    }
    #region Business Logic

    // Go back to the bettings screen and update data
    private void OnProceed()
    {
        if (proceeding)
            return;
        proceeding = true;
        var bettingActivity = Singleton<BettingManager>.Instance.Activity;
        Singleton<PlayerData>.Instance.Stats.UpdateBettingStats(bettingActivity);

        // The stats are updated first, so a total of 1 means this was the player's first bet,
        // which ends the tutorial.
        if(Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalBetting] == 1)
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET_TUTORIAL", "End");

        // If the player won the bet, add the resources and show animation
        if(bettingActivity.gain > 0)
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, bettingActivity.gain, "BET_RESULT_WON");
            // Coins are credited and animated locally before the server is told.
            GameActivities.ApplyCreditsGains(bettingActivity.gain, 0, "Betting", "WinBet"); 
            GetComponent<PlayBonusAnimation>().PlayCoinsGain(bettingActivity.gain);
        }
        // Notify the server
        CompleteBet cmd = new CompleteBet();
        // The local activity stays in use after OnBetCompleted clears the manager's copy.
        // BETTING_WON and the step back wait for the server reply.
        cmd.OnComplete += delegate(AsyncCommand asyncCommand)
        {
            if (bettingActivity.gain > 0)
                Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.BETTING_WON);
            Singleton<BettingManager>.Instance.OnBetCompleted(asyncCommand.GetJsonObject());
            UIManager.Instance.Back(1);
        };
        cmd.Send();
    }
#endregion
}
