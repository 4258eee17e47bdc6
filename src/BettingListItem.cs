/*
 * Shows one match in the betting list: names, aliases, odds with two decimals, level bars and
 * portraits for both fighters, plus the state of the bet button. Data passed to RefreshData before
 * Start is kept and drawn when Start runs.
 */
using UnityEngine;

public class BettingListItem : MonoBehaviour
{
    public GameObject btnBet;
    public GameObject fighter1;
    public GameObject fighter2;
    private bool started;
    private BettingMatch bettingMatch;
    /// <summary>
    /// Read by BettingList.OnBet to find the match of the clicked item.
    /// </summary>
    public BettingMatch match { get { return bettingMatch; } }

    #region Public methods

    // Fill with the match data
    public void RefreshData( BettingMatch data)
    {
        // Stored even before Start; it is drawn only once started is set.
        bettingMatch = data;
        if (started)
            Refresh();
    }
    // MonoBehaviour interface:
    void Start()
    {
        started = true;
        // Items that never received data are left as they are.
        if (bettingMatch != null)
            Refresh();
    }

    #endregion

    #region Interface update
    // Update the ui to represent the data
    private void Refresh()
    {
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

        // Check what to show
        if ( bettingMatch.played )
            btnBet.SetActive(false);
        // If there is a challenge for another match, the button is disabled
        else if ( Singleton<BettingManager>.Instance.Activity != null && Singleton<BettingManager>.Instance.Activity.matchId != bettingMatch.matchId)
        {
            // A running bet on another match, compared by matchId, keeps the button visible but
            // disabled, so only one match can be bet on at a time.
            btnBet.SetActive(true);
            btnBet.GetComponent<UIImageButtonEx>().isEnabled = false;
        }
        else
        {
            // Reached when no bet is running or the running bet is on this same match.
            btnBet.SetActive(true);
            btnBet.GetComponent<UIImageButtonEx>().isEnabled = true;

        }
    }
    #endregion
}
