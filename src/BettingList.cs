/*
 * Lists the day's betting matches in a grid of prebuilt items and opens the details view for the
 * tapped match. FillMatchList binds item i to match i, points each bet button at OnBet and centers
 * the grid on the selected match. Items are rebuilt only after RefreshContents or a
 * BETTING_UNLOCKED event has set updateList. Each UpdateMatchList also checks the tutorial, which
 * locks the list to the first match, and opens the QuickSkipBetting dialog once every bet is
 * completed; closing that dialog runs UpdateMatchList again.
 */
using UnityEngine;

public class BettingList : MonoBehaviour, EventPublisher.Listener
{
    /// <summary>
    /// View opened as a sub panel when a match's bet button is pressed.
    /// </summary>
    public GameObject betDetails;
    public GameObject scrollView;
    private UIGrid list;
    private bool started;
    private QuickSkipBetting quickSkip;
    /// <summary>
    /// Cleared at the end of FillMatchList, so a later UpdateMatchList without a new request keeps
    /// the current items.
    /// </summary>
    private bool updateList = false;

// MonoBehaviour messages:
    private void Awake()
    {
        // The quick skip dialog is added as a component of this object at runtime.
        quickSkip = gameObject.AddComponent<QuickSkipBetting>();
        quickSkip.onClosed = OnQuickSkipClosed;
    }
    void Start()
    {
        started = true;
        list = scrollView.GetComponentInChildren<UIGrid>();
        UpdateMatchList();
        // Registered after the first update; OnDestroy removes the registration.
        EventPublisher.Register(this, GameEvent.BETTING_UNLOCKED);
    }
    private void OnDestroy()
    {
        EventPublisher.Unregister(this);
    }

    // Populates the list
    private void RefreshContents()
    {
        // Before Start only the flag is set; the UpdateMatchList in Start then fills the list.
        updateList = true;
        if (started)
            UpdateMatchList();
    }
    private void OnClosing()
    {
        SingletonMonobehavior<Tutorial>.Instance.DisableAllArrows();
    }
    private void ShowMoreBettingDialog()
    {
        quickSkip.Show();
    }
    #region Transition methods
    // Shows the different bets 
    private void UpdateMatchList()
    {
        // Runs on every update, so the tutor text appears on each refresh while the player's
        // betting total is zero.
        Singleton<BettingManager>.Instance.UpdateTutorialStatus();
        if (Singleton<BettingManager>.Instance.IsTutorialRunning)
        {
            SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.TUTOR_BETTING_STEP_1, OnTutorClosed);
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET_TUTORIAL", "Start");

        }
        if (updateList)
            FillMatchList();
        if (Singleton<BettingManager>.Instance.AllBettingsCompleted)
            ShowMoreBettingDialog();
    }
    private void OnTutorClosed()
    {
        // Expects the grid to hold at least MatchCount children. Only the first match keeps an
        // enabled bet button, with the arrow on it. Scrolling and the menu bar are switched off,
        // so that button is the only way forward.
        var bettingData = Singleton<BettingManager>.Instance.Betting;
        for (int i = 0; i < bettingData.MatchCount; i++)
        {
            var listItem = list.transform.GetChild(i);
            var button = listItem.GetComponent<BettingListItem>().btnBet;
            if ( i == 0 )
            {
                SingletonMonobehavior<Tutorial>.Instance.EnableTutorialArrow("BetArrow", true);
                SingletonMonobehavior<Tutorial>.Instance.SetArrowTarget("BetArrow", button);
            }
            else button.GetComponent<UIImageButtonEx>().isEnabled = false;
        }
        scrollView.GetComponent<Collider>().enabled = false;
        UIManager.Instance.EnableMenubar(false);
    }
    private void FillMatchList()
    {
        UIDraggablePanel panel = scrollView.GetComponentInChildren<UIDraggablePanel>();
        // widgetsAreStatic is switched off while items change and back on at the end, around all
        // the value updates.
        panel.panel.widgetsAreStatic = false; // Workaround for setting values to UIWidgets
        var bettingData = Singleton<BettingManager>.Instance.Betting;
        var currentMatch = Singleton<BettingManager>.Instance.selectedMatch;
        int currentIndex = 0;
        if (bettingData != null)
        {
            for (int i = 0; i < bettingData.MatchCount; i++)
            {
                var bettingMatch = bettingData.GetMatch(i);
                // Children are reused by index, so the grid needs at least MatchCount items;
                // children beyond MatchCount are not touched here.
                var listItem = list.transform.GetChild(i);
                listItem.gameObject.SetActive(true);
                listItem.GetComponent<BettingListItem>().RefreshData(bettingMatch);
                UIEventListener.Get(listItem.GetComponent<BettingListItem>().btnBet).onClick = OnBet;
                // Compared by reference. If no item matches the selection, currentIndex stays 0.
                if (currentMatch != null && currentMatch == bettingMatch)
                    currentIndex = i;
            }
            list.Reposition();
            // With MatchCount - 2 as the cap, centering never goes past the second-to-last item.
            // E.g. 5 matches with the last selected centers index 3. With one match the cap is -1,
            // so index 0 is centered.
            int indexToShow = Mathf.Max(0, Mathf.Min(currentIndex, bettingData.MatchCount - 2));
            GameObject item = list.transform.GetChild( indexToShow ).gameObject;
            list.gameObject.GetComponent<UICenterOnChild>().Recenter(item, true);
        } 
        // Hides all the children otherwise
        else
        {
            // Without betting data every item is hidden.
            foreach (Transform child in list.transform)
                child.gameObject.SetActive(false);
        }
        panel.panel.widgetsAreStatic = true;
        updateList = false;
    }


#endregion 
#region Buttons handlers
    // Switch to the details screen
    private void OnBet(GameObject go)
    {
        // The item is found by walking up from the clicked button. Its match becomes the selection
        // that BettingDetails reads on refresh.
        var item = NGUITools.FindInParents<BettingListItem>(go);
        Singleton<BettingManager>.Instance.selectedMatch = item.match;
        UIManager.ShowView(betDetails, UIManager.OpenMode.SubPanel);
        Analytics.SendDesignEvent(Analytics.EventArea.GP, "BET", "Bet");
    }

    private void OnQuickSkipClosed()
    {
        UpdateMatchList();
    }
#endregion 
#region Event publisher notifications

    public void OnPublisherEvent(GameEvent eventID, params object[] param)
    {
        // Any event this listener receives, here only BETTING_UNLOCKED, forces a rebuild.
        updateList = true;
        UpdateMatchList();
    }

#endregion
}
