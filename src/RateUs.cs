/*
 * Decides when to ask the player to rate the app, based on challenge-match wins. Each win makes
 * the next ShowRateApp call eligible and counts the win in local data; when the client version
 * differs from the stored one, the count and rating state are reset first. ShowRateApp shows the
 * first prompt when total wins equal numEventFirstRate. Later it shows a prompt once the stored
 * count reaches numEventCount, as long as the player has neither rated nor declined. The dialog's
 * callbacks record the answer in local data.
 */
using System;
using UnityEngine;

public class RateUs : Singleton<RateUs>, EventPublisher.Listener
{
    /// <summary>
    /// Stored as an int in local data under RateUsRated; the explicit 0 matches the value
    /// ResetStatus writes.
    /// </summary>
    enum RateState
    {
        NOT_RATED = 0,
        RATED,
        DECLINED
    }

    const string RateUSVersion = "RateUS_Version";
    const string RateUsRated = "RateUs_Rated";
    const string RateUsEventCount = "RateUs_EventCount";

    RateState mRateState;
    int mEventCount;
    int mRatedVersion;

	/// <summary>
	/// Win-count threshold for the repeated prompt, counted per client version.
	/// </summary>
	int numEventCount = 5;
	/// <summary>
	/// With the value 2, the first prompt belongs to the win that makes totalWins exactly 2.
	/// </summary>
	int numEventFirstRate = 2;
	bool firstRate;

	bool wonLastMatch;

	PlayerData playerData;

	/// <summary>
	/// Restores state from local data, using NOT_RATED and 0 for missing keys, then registers for
	/// wins. It must run before any win is published, because the handler uses playerData.
	/// </summary>
	public void Initialize(PlayerData data) {
		playerData = data;

		DataObject dataObject = playerData.LocalData;

		if (dataObject.HasKey(RateUsRated)) {
			mRateState = (RateState)dataObject.GetInt(RateUsRated);
		} else {
			mRateState = RateState.NOT_RATED;
		}

		if (dataObject.HasKey(RateUSVersion)) {
			mRatedVersion = dataObject.GetInt(RateUSVersion);
		} else {
			mRatedVersion = 0;
		}

		if (dataObject.HasKey(RateUsEventCount)) {
			mEventCount = dataObject.GetInt(RateUsEventCount);
		} else {
			mEventCount = 0;
		}

		wonLastMatch = false;
		firstRate = false;

		EventPublisher.Register( this, GameEvent.CHALLENGE_MATCH_WON );
	}
    
    /// <summary>
    /// Handles only CHALLENGE_MATCH_WON, the one event registered. firstRate is recomputed on every
    /// win, so it is true only for the win where totalWins equals numEventFirstRate.
    /// </summary>
    public void OnPublisherEvent(GameEvent ev, params object[] args)
    {
		wonLastMatch = true;

		firstRate = (playerData.Stats[PlayerStats.Field.totalWins] == numEventFirstRate);

        IncrementNumWins();
    }

    public void ShowRateApp()
    {

		// Does nothing unless a win happened since the last call, and consumes that win whether or
		// not a prompt appears.
		if ( wonLastMatch ) {

			if ( firstRate ) {
				ShowAlert("TXT_rateus_first_title" , "TXT_rateus_first");
			} else if (mEventCount >= numEventCount )  {
				if (mRateState == RateState.NOT_RATED) {
					ShowAlert("TXT_rateus_next_title" , "TXT_rateus_next" );
				}
			}
			wonLastMatch = false;
		}
    }


	public void ResetState() {
		EventPublisher.Unregister(this);
	}
    
	/// <summary>
	/// A stored version of 0 means none is recorded yet, so the current version is saved without a
	/// reset. A different nonzero version resets the count and rating before this win is counted,
	/// so the new version's count starts at 1.
	/// </summary>
	private void IncrementNumWins()
    {
        int versionId = ClientConfig.Instance.GetVersionInt();
  
        if (mRatedVersion == 0)
        {
            mRatedVersion = versionId;
            playerData.LocalData.SetInt(RateUSVersion, mRatedVersion);
        } 
        else if (mRatedVersion != versionId)
        {
            mRatedVersion = versionId;
            ResetStatus();
        }

        mEventCount += 1;
        playerData.LocalData.SetInt(RateUsEventCount, mEventCount);
    }

    private void ShowAlert( String title, String body)
    {
		GameObject dlg = UIManager.Find("dialogs/RateDialog");
		dlg.GetComponent<RatingDialog>().SetData(title, body);
		dlg.GetComponent<RatingDialog>().onRateApp = OnRateApp;
		dlg.GetComponent<RatingDialog>().onDecline = OnDecline;
		if ( firstRate ) {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "HINT", "RatingFirst", "View");
		} else {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "HINT", "RatingSecond", "View");
		}
    }

    private void ResetStatus()
    {
        playerData.LocalData.SetInt(RateUsEventCount, 0);
        playerData.LocalData.SetInt(RateUsRated, 0);
        playerData.LocalData.SetInt(RateUSVersion, mRatedVersion);
        mRateState = RateState.NOT_RATED;
        mEventCount = 0;
    }
    
    private void OnRateApp()
    {
        mRateState = RateState.RATED;
        playerData.LocalData.SetInt(RateUsRated, (int)mRateState);
		RatingHelper.RateApp();
		if ( firstRate ) {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "HINT", "RatingFirst", "Confirm");
		} else {
			Analytics.SendDesignEvent (Analytics.EventArea.GP, "HINT", "RatingSecond", "Confirm");

		}
		firstRate = false;
    }
    
    /// <summary>
    /// Declining the first prompt only saves the count. Declining a later one stores DECLINED, so
    /// no further prompts appear for this version.
    /// </summary>
    private void OnDecline()
    {
        playerData.LocalData.SetInt(RateUsEventCount, mEventCount);
		if (!firstRate) {
			mRateState = RateState.DECLINED;
			playerData.LocalData.SetInt (RateUsRated, (int)mRateState);
		}
		firstRate = false;
    }

    private void AppStoreShown(String empty)
    {
    }

    private void AppStoreClosed(String empty)
    {
    }
}
