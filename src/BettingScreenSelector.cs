using UnityEngine;

// Used to control the betting screen transitions.
public class BettingScreenSelector : ActivateScreen
{
    public GameObject bettingDetails;
    public GameObject bettingResults;
    public override void Activate()
    {
        // If there is a current bet, show the actual state
        if (Singleton<BettingManager>.Instance.Activity != null)
        {
            // Seen means the result is already known, so the results screen opens; otherwise the
            // details screen opens on the bet's match.
            if (!Singleton<BettingManager>.Instance.Activity.seen)
            {
                Singleton<BettingManager>.Instance.SetCurrentMatch(Singleton<BettingManager>.Instance.Activity);
                UIManager.ShowStack(new GameObject[]{bettingDetails, target});
            }
            else
            {
                UIManager.ShowStack(new GameObject[]{bettingResults, target});

            }
        }
        // No bet running, show the betting list
        else
        {
            UIManager.ShowView(target, UIManager.OpenMode.Panel);
        }
    }
}
