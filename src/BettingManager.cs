/*
 * Singleton holding the betting state shared by the list, details and results screens: the day's
 * BettingData, the selected match, the running BetActivity with its Challenge, and the tutorial
 * flag. Synchronize returns an unsent command whose reply loads the betting data and any current
 * bet. StartBetMatch turns an activity into a playable Challenge, and OnBetResults and
 * OnBetCompleted record the outcome and clear the running bet. Unlock and AskNew fetch a new set
 * of matches and publish BETTING_UNLOCKED so the list rebuilds.
 */
using System;
using BC_Json;

// Logic manager for the betting system
public class BettingManager : Singleton<BettingManager>
{

    public BettingManager()
    {
        bettingData = null;
        currentChallenge = null;
        currentActivity = null;
        bettingTutorial = false;
    }
    public void ResetState()
    {
        // Unlike the constructor, this also clears the selected match.
        bettingData = null ;
        currentChallenge = null;
        currentActivity = null;
        lastSelectedMatch = null;
        bettingTutorial = false;
    }
// Current selected BettingMatch
    public BettingMatch selectedMatch
    {
        get { return lastSelectedMatch; }
        set { lastSelectedMatch = value; }
    }
    public BettingData Betting
    {
        set
        {
            // Setting new data clears the selection first, so the list centers on index 0 until a
            // match is chosen again.
            selectedMatch = null;
            bettingData = value; 
        }
        get { return bettingData; }
    }
    public int GetRemainingTimeBeforeNewBetting()
    {
        // Returns 0 while no data is loaded.
        if (bettingData != null)
            return bettingData.GetRemainingTimeBeforeNewBetting();
        return 0;
    }
    public void SetCurrentMatch(BetActivity activity)
    {
        // Needs bettingData loaded. The selection becomes the loaded match whose id equals the
        // activity's matchId.
        lastSelectedMatch = bettingData.GetBetMatchById(activity.matchId);
    }
    // Index of the given BettingMatch on the stored data
    public int GetMatchIndex(BettingMatch bet)
    {
        return bettingData.GetMatchIndex(bet.matchId);
    }
    // Index of the given BettingMatch id on the stored data
    public int GetMatchIndex(string betId)
    {
        return bettingData.GetMatchIndex(betId);
    }

    public bool HasRunningChallenge()
    {
        return currentActivity != null;
    }
    public bool AllBettingsCompleted
    {
        // False while no data is loaded.
        get {  return bettingData != null && bettingData.CompletedAllBettings;}
    }
    public bool UpdateTutorialStatus()
    { 
        // The tutorial runs while the player's totalBetting stat is zero. The result is cached and
        // read by IsTutorialRunning until the next call or reset.
        bettingTutorial = Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalBetting] == 0;
        return bettingTutorial;
    }
    public bool IsTutorialRunning
    {
        get { return bettingTutorial; }
    }
// Public methods:

    #region Syncronize 
    public AsyncCommand Synchronize()
    {
        // The command is returned unsent, with OnDataReceived attached; the caller sends it.
        AsyncCommand cmd = new GetBettingActivity();
        cmd.OnComplete += OnDataReceived;
        return cmd;
    }
    private void OnDataReceived(AsyncCommand command)
    {
        JsonObject jsonData = command.GetJsonObject();
        // Check if bets are ready
        if (jsonData.ContainsKey("betting") && jsonData["betting"] != null)
        {
            // Data and current bet are replaced only when their keys are present and non-null;
            // otherwise the previous values stay.
            bettingData = new BettingData();
            bettingData.ParseFromJSON(jsonData["betting"]);
        }

        // If there is a current match, also stores it
        if (jsonData.ContainsKey("current") && jsonData["current"] != null)
        {
            currentActivity = new BetActivity();
            currentActivity.ParseFromJSON(jsonData["current"]);
        }
    }
    #endregion
    #region Betting Challenge handling
    // Destroy the current challenge data
    public void ResetCurrentChallenge()
    {
        currentActivity = null;
        currentChallenge = null;
        // Clearing the bet also ends the tutorial flag until UpdateTutorialStatus runs again.
        bettingTutorial = false;
    }
    // The challenge for the current bet
    public Challenge CurrentChallenge { get { return currentChallenge; } }
    // The current bet activity data
    public BetActivity Activity { get { return currentActivity; } }

    // Starts the bet with the given match
    public void StartBetMatch(BetActivity activity)
    {
        currentActivity = activity;
        // The challenge is built from the activity's seed and both fighters, the seed is also set
        // on MatchSeed, and show_action is turned on before it becomes the current battle.
        currentChallenge = new Challenge(currentActivity.matchSeed, currentActivity.fighter1, currentActivity.fighter2);
        currentChallenge.MatchSeed = currentActivity.matchSeed;
        currentChallenge.show_action = true;
        currentChallenge.MakeCurrentBattle(0,false,true);
    }
    /// Clears the current bet and stores the results sent by the server
    public void OnBetCompleted(JsonObject jsonData)
    {
        // Clears the bet first. When num_completed equals the match count the set is finished and
        // the completed and unlock times are stored: 3 of 3 sets both, 2 of 3 leaves them. The
        // results are applied in either case.
        ResetCurrentChallenge();
        int completedBetCount = jsonData.ParseInt("num_completed");
        if (completedBetCount == bettingData.MatchCount)
        {
            bettingData.completed = jsonData.ParseTime("completed");
            bettingData.unlockDate = jsonData.ParseTime("unlock_date");
        }
        BetResult results = new BetResult();
        results.ParseFromJSON(jsonData["results"]);
        bettingData.SetBetResult(results);

    }
    public void OnBetResults(object data, bool skipped)
    {
        // Does nothing when no bet is running. Otherwise gain and winner are copied into the
        // activity, and it is marked seen and skipped or not. Seen makes BettingScreenSelector
        // open the results screen.
        if ( currentActivity == null ) 
            return;
        var results = new BetResult();
        results.ParseFromJSON(data);
        currentActivity.matchSkip = skipped;
        currentActivity.seen = true;
        currentActivity.gain = results.gain;
        currentActivity.winner = results.winner;
        bettingData.SetBetResult(results);
    }
    #endregion
    public void Unlock(int percent, DateTime unlockTime)
    {
        // Sends the last purchase price, the percent and the unlock time as a timestamp. On
        // completion the cost is logged and the new data is loaded.
        UnlockBetting cmd = new UnlockBetting();
        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
        cmd.SetArg("percent", percent);
        cmd.SetArg("unlock_time", DateTimeUtils.ToTimeStamp(unlockTime));
        cmd.Send();
        cmd.OnComplete += delegate (AsyncCommand obj)
        {
            GameActivities.ApplyPriceCost("QuickSkip", "BettingRefresh");
            
            Analytics.SendValueEvent(Analytics.EventArea.GP, "BET_QUICK", "Buy");
            OnDailyBettingReceived(obj.GetJsonObject());
        };
    }
    public AsyncCommand AskNew()
    {
        // Sends the request and returns the command; its reply replaces the data as Unlock's does.
        ChallengeCommand cmd = new NewDailyBetting();
        cmd.OnComplete += delegate(AsyncCommand obj) { OnDailyBettingReceived(obj.GetJsonObject()); };
        cmd.Send();
        return cmd;
    }
    private void OnDailyBettingReceived(JsonObject jsonData)
    {
        // The Betting setter also clears the selection. BETTING_UNLOCKED then makes a registered
        // BettingList rebuild.
        var betdata = jsonData.ParseFromJSON<BettingData>("data");
        Singleton<BettingManager>.Instance.Betting = betdata;
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.BETTING_UNLOCKED);
    }

    #region Internal data and methods
    private BettingData bettingData; // Bettings data
    private BetActivity currentActivity; // Betting on which the player bets
    private Challenge currentChallenge; // Challenge built from the current bet activity
    /// <summary>
    /// Backing field of selectedMatch; the Betting setter and ResetState null it.
    /// </summary>
    private BettingMatch lastSelectedMatch;
    private bool bettingTutorial;


    #endregion
}
