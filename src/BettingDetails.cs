/*
 * Drives the bet details screen for the match stored in BettingManager.selectedMatch.
 * RefreshContents copies both fighters' names, aliases, odds, level bars and portraits into the
 * UI, then shows either the bet already placed or the two bet buttons. A bet button opens a popup
 * whose coin gauge is bounded by the configured betting limits. Confirming runs a purchase through
 * GameActivities and sends a StartBetChallenge; on success the returned BetActivity goes to
 * BettingManager and MatchLoader loads the match. The lastBet struct carries the chosen fighter
 * and stake across these steps, and BettingManager's tutorial flag gates the close button, quota
 * markers and guide arrow.
 */
using System.Collections;
using BC_Json;
using UnityEngine;

// Detailed information for a bet in the bet selection screen
// Handles bets on a match
// Uses Character for boxer info on both fighters
public class BettingDetails : MonoBehaviour
{
    public GameObject btnBet1;
    public GameObject btnBet2;
    public GameObject fighter1;
    public GameObject fighter2;
    public GameObject betPopup;
    public GameObject currentBet;
    public GameObject btnClose;
    /// <summary>
    /// Local position of the popup and the current bet panel when the first fighter is chosen.
    /// ShowPopup and ShowCurrentBet both force its z to 1.
    /// </summary>
    public Vector2 fighter1PopupPosition;
    public Vector2 fighter2PopupPosition;
    public GameObject btnInfo1;
    public GameObject btnInfo2;
    public GameObject boxerView;
    /// <summary>
    /// Fighter and stake of the bet being built. ShowPopup and OnConfirmBet fill it, OnCancelBet
    /// clears it to no fighter and zero coins, and StartBetting reads it for the server request.
    /// </summary>
    private BetData lastBet;
    /// <summary>
    /// Set in Start. Until then RefreshContents only stores the match and leaves the UI alone;
    /// Start then runs the refresh itself.
    /// </summary>
    private bool started;
    private BettingMatch bettingMatch;
    /// <summary>
    /// True once the server accepted the bet. While it is set the info buttons do nothing; each
    /// RefreshContents clears it.
    /// </summary>
    private bool betConfirmed;

// MonoBehaviour messages:
    public void Awake()
    {
        // The pending bet starts empty. bettingMatch stays null until RefreshContents reads the
        // selection.
        lastBet.character = null;
        lastBet.bet = VirtualCurrency.Zero;
        bettingMatch = null;
    }
    void OnClosing()
    {
        // Restores the close button and hides the popup and tutorial quota markers, so none of
        // them carry over to the next opening.
        btnClose.SetActive(true);
        betPopup.SetActive(false);
        HideMarkers();
    }
    
    public void Start()
    {
        // The lambdas read bettingMatch when clicked, not when wired, so they follow whichever
        // match the last RefreshContents stored. ShowPopup runs as a coroutine because it waits
        // before swapping the buttons for the popup.
        btnBet1.AddComponent<UIEventListener>().onClick = (a) => StartCoroutine( ShowPopup(bettingMatch.fighter1, bettingMatch.quoteFighter1, fighter1PopupPosition));
        btnBet2.AddComponent<UIEventListener>().onClick = (a) => StartCoroutine( ShowPopup(bettingMatch.fighter2, bettingMatch.quoteFighter2, fighter2PopupPosition));
        btnInfo1.AddComponent<UIEventListener>().onClick = (a) => OnShowOpponent(bettingMatch.fighter1);
        btnInfo2.AddComponent<UIEventListener>().onClick = (a) => OnShowOpponent(bettingMatch.fighter2);
        started = true;
        // The tutorial status is updated before the first refresh, so ShowTutor sees whether the
        // player has ever bet.
        Singleton<BettingManager>.Instance.UpdateTutorialStatus();
        RefreshContents();
    }
    #region Refresh and UI updates

// Public Methods
    public void RefreshContents()
    {
        // The match is read on every call, even before Start, so the refresh in Start draws the
        // latest selection.
        bettingMatch = Singleton<BettingManager>.Instance.selectedMatch;
        betConfirmed = false;
        if (!started) return;

        // Set up each transform
        UITools.SetLabelText(fighter1.transform, "txt_name", bettingMatch.fighter1.Name);
        UITools.SetLabelText(fighter1.transform, "txt_nick", bettingMatch.fighter1.Alias);
        UITools.SetLabelText(fighter1.transform, "txt_quota", StringUtils.FormatWithPrecision(bettingMatch.quoteFighter1, 2));

        UITools.SetLabelText(fighter2.transform, "txt_name", bettingMatch.fighter2.Name);
        UITools.SetLabelText(fighter2.transform, "txt_nick", bettingMatch.fighter2.Alias);
        UITools.SetLabelText(fighter2.transform, "txt_quota", StringUtils.FormatWithPrecision(bettingMatch.quoteFighter2, 2));

        fighter1.GetComponentInChildren<LevelBar>().RefreshData(bettingMatch.fighter1);
        fighter1.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(bettingMatch.fighter1.customization);

        fighter2.GetComponentInChildren<LevelBar>().RefreshData(bettingMatch.fighter2);
        fighter2.GetComponentInChildren<BoxerSnapTexture>().SetBoxer(bettingMatch.fighter2.customization);
        // The popup is hidden on every refresh so it never shows the odds or fighter of a previous
        // match.
        betPopup.SetActive(false);

        // If the battle is already configured, show details
        if ( Singleton<BettingManager>.Instance.Activity != null )
            ShowCurrentBet(true);
        else ShowCurrentBet(false);


        // Runs last, after the bet state is drawn, so the tutorial arrow and close button reflect
        // the final layout.
        ShowTutor();
    }
    // Pushes a view to see the info of a opponent
    private void OnShowOpponent( Character character)
    {
        if ( !betConfirmed )
        {
            // The boxer view takes its character from the shared UI context under this key, so the
            // object must be set before the view is shown.
            UIManager.Context.SetObject("CharacterViewData", character );
            UIManager.ShowView(boxerView, UIManager.OpenMode.SubPanel);
            Analytics.SendDesignEvent(Analytics.EventArea.GP,"BET_OPPONENT_INFO","View");
        }
    }
    /// Shows / hides the current bet information for the bet
    private void ShowCurrentBet(bool show)
    {
        currentBet.SetActive(show);
        // Hide the buttons for changing the bet
        if (show)
        {
            ShowButtons(false);
            // A placed bet clears any pending stake. The amount shown comes from the running
            // activity, not from lastBet.
            lastBet.bet.coins = 0;
            lastBet.bet.gems = 0;
            UITools.SetLabelValue(currentBet, "txt_quotaValue", Singleton<BettingManager>.Instance.Activity.bet);

            // Calculates the position for the popup
            if (Singleton<BettingManager>.Instance.Activity.fighter == bettingMatch.fighter1.id)
            {
                // The panel goes beside the fighter the activity bet on. If the activity's fighter
                // id equals fighter1's, the first position is used; any other id falls to the
                // second. z is set to 1 as in the popup.
                Vector3 pos = fighter1PopupPosition;
                pos.z = 1;
                currentBet.transform.localPosition = pos;
            }
            else
            {
                Vector3 pos = fighter2PopupPosition;
                pos.z = 1;
                currentBet.transform.localPosition = pos;
            }
            ShowBetArrow(currentBet);
        } 
        else
        {
            // With no running bet the bet buttons and close button return and the popup is hidden.
            ShowButtons(true);
            btnClose.SetActive(true);
            betPopup.SetActive(false);
        }
    }
    // Bet ui management
    private IEnumerator ShowPopup(Character figher, float fighterQuota, Vector3 position)
    {
        // Waits 0.15 seconds before replacing the buttons with the popup; OnCancelBet waits the
        // same time before reversing it.
        yield return new WaitForSeconds(0.15f);
        ShowButtons(false);
        btnClose.SetActive(false);
        betPopup.SetActive(true);
        // Setting gauge limits
        position.z = 1;
        UITools.SetLabelText(betPopup.transform, "txt_quota", StringUtils.FormatWithPrecision(fighterQuota, 2)); 
        // The gauge runs from the configured minimum to the maximum coins and starts at the
        // minimum. lastBet.coins is seeded with that same minimum so it matches the gauge until
        // OnConfirmBet reads the final value.
        betPopup.GetComponentInChildren<IntegerGauge>().MinValue = Singleton<GameDatabase>.Instance.Configuration.bettingMinCoins;
        betPopup.GetComponentInChildren<IntegerGauge>().MaxValue = Singleton<GameDatabase>.Instance.Configuration.bettingMaxCoins;
        betPopup.GetComponentInChildren<IntegerGauge>().StartValue = Singleton<GameDatabase>.Instance.Configuration.bettingMinCoins;
        betPopup.transform.localPosition = position;
        lastBet.bet.coins = Singleton<GameDatabase>.Instance.Configuration.bettingMinCoins;
        lastBet.bet.gems = 0;
        // The chosen fighter is kept here; StartBetting later sends its id along with the stake.
        lastBet.character = figher;
        ShowBetArrow(betPopup);
    }
    private void ShowTutor()
    {
        // Tutorial
        if (Singleton<BettingManager>.Instance.IsTutorialRunning)
        {
            // During the tutorial the close button is disabled, so the player cannot leave before
            // betting. Outside the tutorial it is enabled again.
            transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().isEnabled = false;

            // Show tutor text for quota explanation and add markers for quota values
            if(!SingletonMonobehavior<Tutorial>.Instance.WasTutorShown(TutorText.TUTOR_BETTING_STEP_3))
                SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.TUTOR_BETTING_STEP_3, HideMarkers, ShowQuotaMarkers);
        }
        else
        {
            transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<UIImageButtonEx>().isEnabled = true;
        }
    }
    private void HideMarkers()
    {
        // QuotaMarkers is looked up under the parent transform, not under this screen. This method
        // is the tutorial step's close callback and also runs on closing and on fight.
        UITools.SetActive(transform.parent, "QuotaMarkers", false);
    }

    private void ShowQuotaMarkers()
    {
        UITools.SetActive(transform.parent, "QuotaMarkers", true);
        // The markers show both odds with two decimals, the same format as the fighter panels.
        UITools.SetLabelValue(transform.parent, "QuotaMarkers/txt_quota1", StringUtils.FormatWithPrecision(bettingMatch.quoteFighter1, 2));
        UITools.SetLabelValue(transform.parent, "QuotaMarkers/txt_quota2", StringUtils.FormatWithPrecision(bettingMatch.quoteFighter2, 2));
    }

    private void ShowBetArrow(GameObject currentBet)
    {
        // Acts only in the tutorial. The arrow targets the ibtn_fight child of the given panel, so
        // both the popup and the current bet panel need a child by that name.
        if (Singleton<BettingManager>.Instance.IsTutorialRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", true);
            SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("SmallRightArrow", currentBet.transform.FindChild("ibtn_fight"));
        }
    }
    private IEnumerator OnCancelBet(GameObject go)
    {
        // Reverses ShowPopup after the same 0.15 second delay: the fighter and stake are cleared
        // and the bet buttons return. The close button comes back only outside the tutorial;
        // inside it, the guide arrow is turned off.
        yield return new WaitForSeconds(0.15f);
        betPopup.SetActive(false);
        lastBet.character = null;
        lastBet.bet.coins = 0;
        lastBet.bet.gems = 0;
        ShowButtons(true);
        if (Singleton<BettingManager>.Instance.IsTutorialRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", false);
        } else btnClose.SetActive(true);
    }
    // Wheter to show or hide the bet buttons
    private void ShowButtons(bool show)
    {
        btnBet1.SetActive(show);
        btnBet2.SetActive(show);
        // The info buttons stay visible but lose their colliders, so they ignore clicks while the
        // popup or a placed bet is shown.
        btnInfo1.GetComponent<Collider>().enabled = show;
        btnInfo2.GetComponent<Collider>().enabled = show;

    }
    #endregion
    #region Business logic
    private void OnConfirmBet(GameObject go)
    {
        // The stake is the gauge value at the moment of confirmation. In the tutorial a stake
        // above the player's coins drops to the whole balance: a gauge of 500 with 300 coins bets
        // 300. Outside the tutorial the stake goes to the purchase unchanged.
        lastBet.bet.coins = betPopup.GetComponentInChildren<IntegerGauge>().Value;
        lastBet.bet.gems = 0;
        if (Singleton<BettingManager>.Instance.IsTutorialRunning && !(Singleton<PlayerData>.Instance.Credits.HasEnoughCoins(lastBet.bet.coins)))
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET_NO_COINS");
            lastBet.bet.coins = Singleton<PlayerData>.Instance.Credits.Coins;
        }
        // StartBetting is the purchase's continuation; the price actually charged is read back
        // from GameActivities.LastPrice.
        GameActivities.BeginPurchase(lastBet.bet, StartBetting);
    }
    // Request a challenge for a given boxer 
    private void StartBetting()
    {
        // The request carries the match, the chosen fighter's id and the coin stake, plus the
        // coins and gems of the last purchase price as cost arguments.
        StartBetChallenge cmd = new StartBetChallenge(bettingMatch, lastBet.character.id, lastBet.bet.coins);
        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
        // HandleOnBetStartSuccess runs when the server replies. The guide arrow is turned off
        // right after sending.
        cmd.OnComplete += HandleOnBetStartSuccess;
        cmd.Send();
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", false);
    }
    // Called when the fight button is pressed
    private void OnFight(GameObject go)
    {
        // Handles a bet that already exists: the challenge is rebuilt from the stored activity and
        // the simulation loads at once, with no purchase.
        SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("SmallRightArrow", false);
        Singleton<BettingManager>.Instance.StartBetMatch(Singleton<BettingManager>.Instance.Activity);
        HideMarkers();
        LoadSimulation();
    }
    /// <summary>
    /// Records the price cost, builds a BetActivity from the server result and passes it to
    /// StartBetMatch, which also creates the Challenge. It then hides the popup, sets betConfirmed
    /// and disables the close collider. The simulation starts one second later through Invoke by
    /// method name, so renaming LoadSimulation breaks this call.
    /// </summary>
    private void HandleOnBetStartSuccess(AsyncCommand command)
    {
        // Add price cost for bet to activity history
        GameActivities.ApplyPriceCost("Betting", "BuyBet");

        Analytics.SendValueEvent(Analytics.EventArea.GP, "BET_BUY");
        
        var startBetActivity = new BetActivity();
        startBetActivity.ParseFromJSON(command.Result);
        Singleton<BettingManager>.Instance.StartBetMatch(startBetActivity);
        betPopup.SetActive(false); 
        betConfirmed = true;
        transform.FindChild("ANCHOR_R/ibtn_close").GetComponent<Collider>().enabled = false;
        Invoke("LoadSimulation",1f);
    }
    #endregion
    #region FightLoading
    private void LoadSimulation()
    {
        // Needs a MatchLoader on the same GameObject and the challenge made by StartBetMatch, so
        // it must run after that call.
        MatchLoader mctrl = GetComponent<MatchLoader>();
        mctrl.StartBettingMatch(Singleton<BettingManager>.Instance.CurrentChallenge);
    }
    #endregion

// Internals
    private struct BetData
    {
        /// <summary>
        /// Null while no bet is being built.
        /// </summary>
        public Character character;
        public VirtualCurrency.Credits bet;
    }
}
