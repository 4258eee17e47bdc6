/*
 * Lists the player's Facebook friends who play the game, with their game data. FetchFriends asks
 * FacebookWrapper for the friends list, behind a spinner, only when the cache has none yet.
 * FillFriendsList then sends one batch request for the friends whose game info is missing.
 * OnFriendsData writes the reply into the cache before the picker is filled or the no-friends
 * panel is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendListController : MonoBehaviour
{
    public UIDraggablePanel scrollView;
    public GameObject charactersView;
    public GameObject noFriends;
    public MultiColWrapped friendsPicker;

    private List<FbUserInfo> friendsToRetrieve;

    private bool started;
    private UISpinner spinner;    

    private void Start()
    {
        friendsToRetrieve = new List<FbUserInfo>(100);
        started = true;
        spinner = new UISpinner();
        FetchFriends();
    }

    private void RefreshContents()
    {
        if (!started)
            return;

        FetchFriends();
    }

    private void OnClosing()
    {
        spinner.Hide();
    }

    private void FetchFriends()
    {
        // Null means never fetched. An empty list counts as fetched and is not requested again.
        if (FacebookWrapper.FriendsCache.fbFriendsWithGame == null)
        {
            spinner.Show();
            Singleton<FacebookWrapper>.Instance.getFriends(FBFriendsCB);
        }
        else
        {
            FillFriendsList();
        }

	}

    private void FillFriendsList()
    {
        friendsToRetrieve.Clear();
        // If the fetch failed, the list stays null, HasFriends is false and the no-friends panel
        // appears.
        if (FacebookWrapper.FriendsCache.HasFriends)
        {
            foreach (FbUserInfo user in FacebookWrapper.FriendsCache.fbFriendsWithGame)
            {
                // Friends already filled by an earlier batch are skipped, so revisits only ask for
                // the missing ones.
                if (!user.infoRetrieved)
                    friendsToRetrieve.Add(user);
            }
        }

        if (friendsToRetrieve.Count > 0)
        {
            // Comma-joined ids. The list is non-empty here, as GetFriendsIds needs.
            string friendIdsRequest = FriendsUtils.GetFriendsIds(friendsToRetrieve);
            ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/me/friends/batch");
            cmd.SetArg("users", friendIdsRequest);
            cmd.OnComplete += OnFriendsData;
           cmd.Send();
        }
        else
        {
            UpdateListContents();
        }
    }

    private void UpdateListContents()
    {
        if (FacebookWrapper.FriendsCache.HasFriends)
        {
            ShowNoFriends(false);
            friendsPicker.SetContents(FacebookWrapper.FriendsCache.fbFriendsWithGame);
        }
        else
        {
            ShowNoFriends(true);
        }
    }

    private void FBFriendsCB()
    {
        spinner.Hide();
        FillFriendsList();
    }

    private void OnFriendsData(AsyncCommand cmd)
	{        
		List<FriendData> data = BC_Json.utils.ParseListFromJSON<FriendData>(cmd.GetJsonList());
		FacebookWrapper.FriendsCache.UpdateFriendsInfo(data);
        friendsToRetrieve.Clear();
        UpdateListContents();
	}

    private void ShowNoFriends(bool show)
    {
        noFriends.SetActive(show);
    }

    /// <summary>
    /// Reached through SendMessageUpwards from FriendListItem. FriendCharactersList reads the same
    /// "Friends/Selected" key.
    /// </summary>
    private void ShowFriendDetails(FbUserInfo friend)
    {
        UIManager.Context.SetObject("Friends/Selected", friend);
        UIManager.ShowView(charactersView, UIManager.OpenMode.SubPanel);
    }
}
