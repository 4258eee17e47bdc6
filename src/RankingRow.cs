/*
 * Fills one leaderboard row from a RankRow with rank, points, name and profile picture. Rows for
 * other players show a details button whose click sends the stored row up the hierarchy as
 * OnShowPlayerProfile, while the player's own row hides it.
 */
using UnityEngine;

public class RankingRow : MonoBehaviour
{
    //--------------------------------------
    // attributes
    //--------------------------------------
    public RankRow rankRow;

    public UILabel playerName;
    public UILabel playerRank;
    public UILabel playerPoints;

    public UISprite img_bg;
    public FbPicture picture;

    public GameObject btnShow;

    public bool useAlt = true;

    //--------------------------------------
    // events
    //--------------------------------------
    private void OnClickedDetails(GameObject btn)
    {
        // RequireReceiver logs an error if no ancestor handles OnShowPlayerProfile.
        SendMessageUpwards("OnShowPlayerProfile", rankRow, SendMessageOptions.RequireReceiver);
    }

    //--------------------------------------
    // methods
    //--------------------------------------
    public void SetPlayerInfo(RankRow row)
    {
        rankRow = row;

        playerRank.gameObject.SetActive(true);
        // A negative rank shows "--" for both rank and points.
        if (rankRow.rank >= 0)
        {
            UITools.SetLabelValue(playerRank, rankRow.rank);
            UITools.SetLabelValue(playerPoints, rankRow.points);
        }
        else
        {
            UITools.SetLabelText(playerRank, "--", true);
            UITools.SetLabelText(playerPoints, "--", true);
        }

        UITools.SetLabelText(playerName, rankRow.name, true);
       
        if (rankRow.isPlayer)
        {
            if (btnShow != null)
            {
                btnShow.SetActive(false);
            }
            if (useAlt)
            {
                // With useAlt set, this object needs an AlternateRow component.
                GetComponent<AlternateRow>().SetMe();
            }
        }
        else
        {
            if (btnShow != null)
            {
                btnShow.SetActive(true);
                // Assigning onClick replaces any earlier handler, so refreshing a row doesn't
                // stack listeners.
                btnShow.GetComponent<UIEventListener>().onClick = OnClickedDetails;
            }
            if (useAlt)
            {
                // Odd ranks get the alternate style, so rank 3 is alt and rank 4 is not; -3 % 2 is
                // -1, so negative odd ranks are also alt.
                if ((rankRow.rank % 2) != 0)
                {
                    GetComponent<AlternateRow>().SetAlt(true);
                } 
                else
                {
                    GetComponent<AlternateRow>().SetAlt(false);
                }
            }

        }

        picture.SetPictureForProfile(rankRow.fbId);
    }

    public void RefreshData(RankRow row)
    {
        // No state is reset beyond what SetPlayerInfo overwrites.
        SetPlayerInfo(row);
    }

}
