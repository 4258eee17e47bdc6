/*
 * Wraps the Tapjoy SDK's offerwall placement and the game server's ad reward endpoint. Initialize
 * subscribes to connection and placement events, and on connect the single "Offerwall" placement
 * is created and its content requested, so ShowOfferWall can show it once ready. When the
 * offerwall is dismissed, audio resumes, a coroutine polls "/rewards/me/ads" with growing delays,
 * any coins or gems found go to RewardManager, and content is requested again. The flags
 * queryingForRewad and needCheckRewardOnResume let OnApplicationPause make one extra check on
 * resume, only while no poll is running and no reward has been found.
 */
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;

/// <summary>
/// A provider for Tapjoy Offerwall and show rewards (tap points).
/// </summary>
public class TapjoyProvider
{
    /// <summary>
    /// Set while RewardQueryCoro runs, so a second dismiss does not start another poll and the
    /// resume check stays off.
    /// </summary>
    bool queryingForRewad;
    /// <summary>
    /// Starts true, is cleared when a check grants coins or gems, and is set again when a poll ends
    /// with nothing.
    /// </summary>
    bool needCheckRewardOnResume;

    /// <summary>
    /// Shared by CheckTapPoints and RewardQueryCoro, which both parse server replies into it before
    /// granting it.
    /// </summary>
    VirtualCurrency.Credits tapPoints;
    
    public int MAX_RETRY = 3;
    public float BACK_OFF_MULITPLIER = 2f;
    public float START_QUERY_INTERVAL = 1f;

    TJPlacement offerWall;
    bool showOfferWallAfterRequest;
    
    UISpinner spinner;

    public void Initialize()
    {
        tapPoints = new VirtualCurrency.Credits(0, 0);
        needCheckRewardOnResume = true;
        spinner = new UISpinner();
        // Set up event handler callbacks

        queryingForRewad = false;
        needCheckRewardOnResume = true;
        
        // Subscribing before checking IsConnected covers both orders: if already connected the
        // event will not fire, so the handler is called directly.
        Tapjoy.OnConnectSuccess += HandleTapjoyConnectSuccess;
        if (Tapjoy.IsConnected)
        {
            HandleTapjoyConnectSuccess();
        }
       
        TJPlacement.OnContentShow += placement =>
        {
            //Audio pause
            AudioListener.pause = true;
        };
       
        TJPlacement.OnContentDismiss += placement =>
        {
            AudioListener.pause = false;
            // If we did not query for rewards yet, do it
            if (!queryingForRewad)
            {
                // TapjoyProvider is not a MonoBehaviour, so the poll runs on GameManager's
                // coroutine runner.
                GameManager.Instance.StartCoroutine(RewardQueryCoro());
            }
            // Requesting again right away lets the next ShowOfferWall find content ready.
            offerWall.RequestContent();
        };

        // Successfully retrieved placement's content
        TJPlacement.OnContentReady += placement =>
        {
            Debug.LogFormat("Content ready for placement {0}", placement.GetName());
        };

        // Failed to load content for placement
        TJPlacement.OnRequestFailure += (placement, error) =>
        {
            Debug.LogErrorFormat("Content error for placement {0}: {1}", placement.GetName(), error);
        };

    }

    void ShowOfferWallAfterRequest(TJPlacement placement)
    {
        Debug.LogFormat("Request for placement {0} success", placement.GetName());
        if (showOfferWallAfterRequest)
        {
            showOfferWallAfterRequest = false;
            placement.ShowContent();
        }
    }

    public bool isConnected
    {
        get
        {
            return Tapjoy.IsConnected;
        }
    }

    public bool ShouldCheckForReward
    {
        get
        {
            return Tapjoy.IsConnected && needCheckRewardOnResume && !queryingForRewad;
        }
    }

    public void Reconnect()
    {
        // If Tapjoy is not already connected
        if (!Tapjoy.IsConnected)
        {
            Tapjoy.Connect();
        }
    }

    /// <summary>
    /// Show the tap ads OfferWall
    /// </summary>
    public void ShowOfferWall()
    {
        if (Tapjoy.IsConnected)
        {
            Tapjoy.SetUserID(Singleton<PlayerData>.Instance.Player.userID.ToString());
            if (offerWall != null && offerWall.IsContentAvailable())
            {
                if(offerWall.IsContentReady())
                {
                    offerWall.ShowContent();
                }
                else
                {
                    Debug.Log("----OFFERWALL CONTENT NOT READY");
                    // Available but unready content is only requested here; the caller must call
                    // ShowOfferWall again once it loads.
                    offerWall.RequestContent();
                }                
            }
            else
            {
                Debug.Log("----TAPJOY NO OFFERWALL CONTENT AVAILABLE");
            }
        }
        else
        {
            DbgUtil.Error("Tapjoy not connected. Retry connection");
            // Nothing is shown now; a successful connect runs HandleTapjoyConnectSuccess, which
            // requests content.
            Tapjoy.Connect();
        }
    }

    public void CheckTapPoints()
    {
        ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/rewards/me/ads");
        cmd.background = true;
        cmd.OnComplete += obj =>
        {
            tapPoints.ParseFromJSON(cmd.Result);
            if (tapPoints.coins > 0 || tapPoints.gems > 0)
            {
                needCheckRewardOnResume = false;
                Singleton<RewardManager>.Instance.AddAdsReward(tapPoints);
            }


        };
        cmd.Send();
    }

    #region query
    public void OnApplicationPause(bool paused)
    {
        // Checks only on resume, not on pause, and only when online and ShouldCheckForReward
        // allows it.
        if (!paused && Reachability.hasInternetConnection() && ShouldCheckForReward)
        {
            CheckTapPoints();
        }
    }
    IEnumerator RewardQueryCoro()
    {
        queryingForRewad = true;
        // Reset so credits left from an earlier check are not granted again.
        tapPoints = new VirtualCurrency.Credits(0, 0);
        float queryTimer = START_QUERY_INTERVAL;
        int numRetry = MAX_RETRY;
        // Cannot show spinner, for when sending query, the game is still in waiting state from the Tapjoy popup
        yield return new WaitForEndOfFrame();
        spinner.Show();
        // Pre-decrement runs MAX_RETRY passes: with 3, numRetry goes 2, 1, 0 and then -1 ends it,
        // with waits of 1, 2 and 4 seconds.
        while (--numRetry >= 0)
        {
            yield return new WaitForSeconds(queryTimer);
            ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/rewards/me/ads");
            cmd.background = true;
            cmd.Send();
            while (!cmd.IsCompleted)
            {
                yield return null;
            }
            // A failed request ends polling at once. The result is then judged on whatever
            // tapPoints held from this run's earlier answers.
            if (!cmd.IsSuccess)
            {
                break;
            }
            tapPoints.ParseFromJSON(cmd.Result);
            if (tapPoints.coins > 0 || tapPoints.gems > 0)
            {
                break;
            }
            queryTimer *= BACK_OFF_MULITPLIER;
        }

        // A reward found in the loop, or before a failed request, is granted once here.
        if (tapPoints.coins > 0 || tapPoints.gems > 0)
        {
            needCheckRewardOnResume = false;
            Singleton<RewardManager>.Instance.AddAdsReward(tapPoints);
        }
        else
        {
            needCheckRewardOnResume = true;
        }
        // Reached on every exit from the loop, so the spinner hides and a later dismiss may poll
        // again.
        spinner.Hide();
        queryingForRewad = false;
    }
    #endregion

    #region Tapjoy Callbacks 
    void HandleTapjoyConnectSuccess()
    {
        if (offerWall == null)
        {
            // Created once and reused across reconnects; only its content is requested anew.
            offerWall = TJPlacement.CreatePlacement("Offerwall");
        }
        Debug.Log("----TAPJOY OFFERWALL REQUESTED");
        offerWall.RequestContent();
    }
    #endregion
}
