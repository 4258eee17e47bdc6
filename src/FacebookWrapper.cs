/*
 * Wraps the Facebook SDK for the game: login and logout state, friend lists, app requests and deep
 * links, plus a shared picture cache. FriendCache holds the friends who play (from /me/friends)
 * and those who can be invited, keyed by id so the game server's data can be merged in later.
 * FacebookWrapper keeps the signed-in user id, which FBInitComplete, FBLoginCB and
 * CheckLoginStatusChanged set and OnLogoutCompleted clears along with the per-user collections.
 * App requests come either from /me/apprequests or from request_ids in a deep link. Both paths end
 * in FBDeepLinkRequests, which fills pendingRequests through HandleAppRequest, while
 * retrievingRequests keeps two fetches from overlapping.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using UnityEngine;

/// <summary>
/// Friend lists shared through FacebookWrapper.FriendsCache. A null list means never fetched or
/// reset since; an empty list means fetched with nobody in it.
/// </summary>
public class FriendCache
{
    private bool friendsRetrieved;
    public List<FbUserInfo> fbFriendsWithGame;
    public List<FbUserInfo> fbFriendsWithoutGame;
    public Dictionary<string, FbUserInfo> friendsLookup;

    public FriendCache()
    {
        // Pre-sized for 1000 entries before the dictionary has to grow.
        friendsLookup = new Dictionary<string, FbUserInfo>(1000);
        fbFriendsWithGame = null;
    }

    public void ResetState()
    {
        friendsLookup.Clear();
        fbFriendsWithGame = null;
        fbFriendsWithoutGame = null;
    }

    public bool HasFriendsToInvite
    {
        get { return fbFriendsWithoutGame != null && fbFriendsWithoutGame.Count > 0; }
    }

    public bool HasFriends
    {
        get { return fbFriendsWithGame != null && fbFriendsWithGame.Count > 0; }
    }

    public FbUserInfo Lookup(string fbUserId)
    {
        // Uses the dictionary indexer, so an id not added by ParseFriendsResult throws
        // KeyNotFoundException.
        return friendsLookup[fbUserId];
    }

    public void ParseFriendsResult(IGraphResult result)
    {
        // A cancelled request leaves both lists and the lookup as they were and shows no dialog.
        if (result.Cancelled)
            return;

        if (result.Error == null)
        {
            // Replaces the whole playing-friends list. Lookup entries from earlier fetches that
            // are missing from the new list stay until ResetState.
            fbFriendsWithGame = FBUtils.ParseFriendsResult(result);
            if (fbFriendsWithGame != null)
            {
                foreach (FbUserInfo user in fbFriendsWithGame)
                {
                    // A friend already looked up from an earlier fetch is replaced.
                    friendsLookup[user.fbUserId] = user;
                }
            }
        }
        else
        {
            // On error the previous list and lookup are kept, so callers see the last good data or
            // null.
            ShowErrorDialog(result.Error);
        }
    }

    public void UpdateFriendsInfo(List<FriendData> friendsData)
    {
        // Each entry must name a friend already in friendsLookup, or the indexer throws. The
        // FbUserInfo objects are edited in place, so fbFriendsWithGame sees the new gym name and
        // score without being rebuilt.
        foreach (FriendData newData in friendsData)
        {
            FbUserInfo old = friendsLookup[newData.fbUserId];
            old.gymName = newData.userNick;
            old.score = newData.points;
            old.infoRetrieved = true;
        }
        // Reorders the list with FbUserInfo.SortByRank now that the scores are filled in.
        fbFriendsWithGame.Sort(FbUserInfo.SortByRank);
    }

    private void ShowErrorDialog(string error)
    {
        DbgUtil.Error("Cannot retrieve friends list: " + error);
        UIManager.ShowLocalizedAlert("ERR_fb_getfriends", null, "OnDialogClosed");
    }
}

public class FacebookWrapper : Singleton<FacebookWrapper>
{
    /// <summary>
    /// Fetch state for app requests: REQ_RETRIEVE before any fetch, REQ_RETRIEVING while a Graph
    /// call is outstanding, and REQ_RETRIEVED once FBDeepLinkRequests has run. Values are assigned
    /// whole, and isFetchingRequests and ProcessAppRequests test them as bits.
    /// </summary>
    private const int REQ_RETRIEVE = 0;
    private const int REQ_RETRIEVING = 0x01;
    private const int REQ_RETRIEVED = 0x02;

    public static readonly string[] basic_permissions = { "public_profile", "email", "user_friends" };

    /// <summary>
    /// App requests keyed by request id. A null value is a placeholder for an id seen in a deep
    /// link whose details have not arrived yet.
    /// </summary>
    private Dictionary<string, FbAppRequest> pendingRequests;
    /// <summary>
    /// Permissions already asked for a second time. getFriends prompts for each of them at most
    /// once until logout clears this set.
    /// </summary>
    private HashSet<string> reRequestedPermissions;
    private FriendCache friendCache;
    /// <summary>
    /// Every request id seen in deep links, including ids that were already pending.
    /// </summary>
    private HashSet<string> deepLinkRequests;
    /// <summary>
    /// Ids of pending requests whose kind is "invite"; RemovePendingInvites deletes them in bulk.
    /// </summary>
    private List<string> pendingInvites;
    /// <summary>
    /// Facebook user id of the signed-in player, or null. isLoggedIn tests this field, not
    /// FB.IsLoggedIn.
    /// </summary>
    private string currentSignedUser;
    private FBPictureCache imageCache;
    private int retrievingRequests;
    /// <summary>
    /// Set by Logout. Update then polls FB.IsLoggedIn until it turns false and runs
    /// OnLogoutCompleted.
    /// </summary>
    private bool waitForLoginStateChanges;
    /// <summary>
    /// Value taken from a wbc deep link's query. GetAcceptedInvitation offers it when no request is
    /// usable.
    /// </summary>
    private string referral;

    public FacebookWrapper()
    {
        imageCache = new FBPictureCache();
        friendCache = new FriendCache();

        pendingRequests = new Dictionary<string, FbAppRequest>(16);
        reRequestedPermissions = new HashSet<string>();
        deepLinkRequests = new HashSet<string>();
        pendingInvites = new List<string>(16);
        currentSignedUser = null;
        referral = null;
        waitForLoginStateChanges = false;
        retrievingRequests = REQ_RETRIEVE;

		// Skipped when the SDK is already initialized.
		if (!FB.IsInitialized)
            FB.Init();
    }

    private bool CheckConnection()
    {
        // Treated the same as no connection, so Login and getFriends stop before touching the SDK.
        if (!FB.IsInitialized) 
        {
            DbgUtil.Error("FB not initialized");
            return false;
        }

        return Reachability.checkConnection();
    }

    public void Update()
    {
        // Logout completion is detected by polling here: once the SDK reports no session after
        // Logout, the per-user state is cleared and the logout event is sent.
        if (waitForLoginStateChanges && !FB.IsLoggedIn)
            OnLogoutCompleted();

        // Gives the picture cache a tick on each Update call.
        imageCache.UpdateState();
    }

    public FBPictureCache ImageCache
    {
        get { return imageCache; }
    }

    public bool IsReady
    {
        get 
        { 
            return FB.IsInitialized;
        }
    }

    public static string CurrentUser
    {
        get
        {
            return Singleton<FacebookWrapper>.Instance.currentSignedUser;
        }
    }

    public static bool isLoggedIn
    {
        get 
        { 
            return Singleton<FacebookWrapper>.Instance.currentSignedUser != null; 
        }
    }

    public static string accessToken
    {
        get
        {
            // Returns null instead of reading the token when the SDK isn't ready or has no
            // session.
            if (!FB.IsInitialized || AccessToken.CurrentAccessToken == null)
                return null;

            return AccessToken.CurrentAccessToken.TokenString;
        }
    }

    public bool isFetchingRequests
    {
        get
        {
            return (retrievingRequests & REQ_RETRIEVING) != 0;
        }
    }

    public void Login()
    {
        if (!CheckConnection())
            return;

        if (!FB.IsLoggedIn)
        {
            FB.LogInWithReadPermissions(basic_permissions, FBLoginCB);
        }
        else
        {
            // Already logged in: no SDK call is made, and the login event is sent again so
            // listeners refresh. currentSignedUser is not changed on this path.
            if (Debug.isDebugBuild)
                DbgUtil.LogBlue("Alredy logged in");

            EventPublisher.Instance.notifyEvent(GameEvent.FB_LOGINEVENT);
        }
    }

    public void Logout()
    {
        if (!FB.IsInitialized || currentSignedUser == null)
            return;

        // Wait login state changes to arrive
        FB.LogOut();
        // State is cleared later by OnLogoutCompleted, which Update runs.
        waitForLoginStateChanges = true;
    }

    private void OnLogoutCompleted()
    {
        // Each per-user collection is emptied so the next player starts with no requests, invites,
        // re-requested permissions or cached friends.
        currentSignedUser = null;
        pendingRequests.Clear();
        deepLinkRequests.Clear();
        pendingInvites.Clear();
        reRequestedPermissions.Clear();
        pendingInvites.Clear();

        friendCache.ResetState();
        // Without this reset, a fetch still marked REQ_RETRIEVING would make FetchPendingRequests
        // and deep-link lookups skip their fetch for the next user.
        retrievingRequests = REQ_RETRIEVE;
        waitForLoginStateChanges = false;

        EventPublisher.Instance.notifyEvent(GameEvent.FB_LOGOUTEVENT);
    }

    public static FBPictureCache Pictures
    {
        get { return Singleton<FacebookWrapper>.Instance.imageCache; }
    }

    public static FriendCache FriendsCache
    {
        get { return Singleton<FacebookWrapper>.Instance.friendCache; }
    }

    private bool hasPermission(string permission)
    {
        if (AccessToken.CurrentAccessToken != null)
        {
            IEnumerable<string> grantedPermissions = AccessToken.CurrentAccessToken.Permissions;
            // Exact string match against the permissions granted to the current token.
            foreach (string s in grantedPermissions)
            {
                if (s == permission)
                    return true;
            }
        }

        return false;
    }

    public bool hasReRequestPermission(string permission)
    {
        return reRequestedPermissions.Contains(permission);
    }

    public void getFriends(Action callback)
    {
        if (!CheckConnection())
        {
            // The callback still runs when offline, so a caller waiting behind a spinner gets
            // control back.
            if (callback != null)
                callback();

            return;
        }

        string permisson = "user_friends";
        // Granted permission fetches at once. If the permission was never asked for again, one
        // login prompt asks for it. If it was already asked for, the callback runs without a
        // fetch.
        if (hasPermission(permisson))
        {
            FriendsInGame(callback);
        }
        else
        {
            if (!hasReRequestPermission(permisson))
            {
                FB.LogInWithReadPermissions(new string[] { permisson }, (ILoginResult result) => 
                {
                    if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
                    {
                        // Mark as we make already a re request
                        reRequestedPermissions.Add(permisson);
                        // The prompt can succeed while the player still declines the permission,
                        // so the token is checked again before fetching.
                        if (hasPermission(permisson))
                            FriendsInGame(callback);
                        else if (callback != null)
                            callback();
                    }
                    else
                    {
                        callback();
                    }
                });
            }
            else if (callback != null)
            {
                callback();
            }
        }
    }

    private void FriendsInGame(Action callback)
    {
        // FriendCache.ParseFriendsResult handles success, error and cancel. The callback runs
        // after it in every case.
        API("/me/friends?fields=name", HttpMethod.GET, (IGraphResult result) => 
        {	
            friendCache.ParseFriendsResult(result);
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Friends who don't play yet, at most limit; the callback runs once the cache holds the answer.
    /// </summary>
    public void getInvitableFriends(int limit, Action callback)
    {
        API("/me/invitable_friends?limit=" + limit, HttpMethod.GET, (IGraphResult result) =>
        {
            // On error or cancel the previous invitable list is kept. limit is appended to the
            // query unchanged.
            if (!result.Cancelled && result.Error == null)
                friendCache.fbFriendsWithoutGame = FBUtils.ParseFriendsResult(result);
            if (callback != null)
                callback();
        });
    }

    public void API(string url, HttpMethod method, FacebookDelegate<IGraphResult> callback)
    {
        FB.API(url, method, callback);
    }

    public Dictionary<string, FbAppRequest> PendingRequests
    {
        get { return pendingRequests; }
    }

    public bool hasPendingRequests()
    {
        return pendingRequests.Count > 0;
    }

    public void FetchPendingRequests(Action reqDelegate = null)
    {
        // Needs a signed-in player. A fetch already in flight makes this a no-op, and reqDelegate
        // is not called in either case.
        if (currentSignedUser == null || retrievingRequests == REQ_RETRIEVING)
            return;

        retrievingRequests = REQ_RETRIEVING;
        // Shares FBDeepLinkRequests with deep-link lookups, since both responses carry a "data"
        // list of requests.
        API("/me/apprequests", HttpMethod.GET, (IGraphResult result) => 
        {
            FBDeepLinkRequests(result);
            if (reqDelegate != null)
                reqDelegate();
        });
    }

    public string GetAcceptedInvitation()
    {
        // Pending requests take priority over a referral from a wbc link. Returns null when
        // neither exists. A placeholder whose request was not answered yet is passed over.
        if (pendingRequests.Count > 0)
        {
            var enumerator = pendingRequests.Values.GetEnumerator();
            int ndx = UnityEngine.Random.Range(0, pendingRequests.Count - 1);
            while (enumerator.MoveNext() && (--ndx > 0 || enumerator.Current == null));
            if (enumerator.Current != null)
                return enumerator.Current.data.userID;            
        }
        if (referral != null)
        {
            return referral;
        }

        return null;
    }

    public void DeletePendingRequests()
    {
        if (pendingRequests.Count > 0)
        {
            // DeleteRequest removes an entry only in its callback and only on success, so requests
            // whose delete failed stay pending.
            foreach (string reqId in pendingRequests.Keys)
                DeleteRequest(reqId);
        }
    }

    public void DeleteRequest(string reqId)
    {
        if (Debug.isDebugBuild)
            DbgUtil.LogBlue("Trying to delete request id: " + reqId);

        // A Graph DELETE on "/" plus the request id removes that request.
        string url = "/" + reqId;
        API(url, HttpMethod.DELETE, (IGraphResult result) =>
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                if (Debug.isDebugBuild)
                    DbgUtil.LogBlue("Request deleted successfully: " + reqId);
                
                pendingRequests.Remove(reqId);
            }
            else
            {
                DbgUtil.Error("Failed to delete request: {0}", result.Error);
            }
        });
    }

    /* Remove an invitation request */
    public void RemovePendingInvites()
    {
        // The ids leave this list as soon as the deletes are issued, whatever the outcome. The
        // successful ones also leave pendingRequests through DeleteRequest.
        foreach (string reqId in pendingInvites)
        {
            DeleteRequest(reqId);            
        }
        pendingInvites.Clear();
    }

    public void FBInitComplete()
    {
        if (Debug.isDebugBuild) 
            DbgUtil.LogBlue("FBInitComplete");

        if (!FB.IsInitialized) 
        {
            DbgUtil.Error("FB NOT INITIALIZED");
            return;
        }

        if (FB.IsLoggedIn)
        {
            // A session restored by the SDK sets the current user here without a login event,
            // unlike FBLoginCB.
            currentSignedUser = AccessToken.CurrentAccessToken.UserId;
        }

        // The app link is requested after the user is known, because FBAppLinkHandler needs
        // currentSignedUser for fb request links.
        FB.GetAppLink(FBAppLinkHandler);
        FB.ActivateApp();
    }

    private void FBHideUnity(bool isGameShown)
    {
    }

    private void FBLoginCB(ILoginResult result)
    {
        // A result with no error and no session changes nothing and shows no alert. Only an error
        // shows the alert.
        if (string.IsNullOrEmpty(result.Error))
        {            
            if (FB.IsLoggedIn)
            {
                if (Debug.isDebugBuild)
                    DbgUtil.LogBlue("Facebook login success");

                currentSignedUser = AccessToken.CurrentAccessToken.UserId;
                EventPublisher.Instance.notifyEvent(GameEvent.FB_LOGINEVENT);
            }
        }
        else
        {
            UIManager.ShowAlert(TextManager.GetText("ERR_fb_connect"), null, "OnDialogClosed");
        }
    }

    private void FBAppLinkHandler(IAppLinkResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            DbgUtil.Error("FAILED TO GET DEEP LINK");
            return;
        }

        // No target URL means there is no link to handle.
        if (result.TargetUrl == null)
            return;

        Uri uri;
        try
        {
            // A URL that Uri can't parse is ignored silently.
            uri = new Uri(result.TargetUrl);
        }
        catch (Exception)
        {
            return;
        }

        // Check if Facebook login state changed or not
        // (App did not refreshed - OnInitComplete - Since we are still on cache)
        CheckLoginStatusChanged();

        // Links whose scheme starts with "fb" carry app request ids; links whose scheme starts
        // with "wbc" carry a referral value.
        if (uri.Scheme.StartsWith("fb"))
        {
            if (currentSignedUser == null)
            {
                DbgUtil.Error("Got app request no user logged in");
                return;
            }

            int index = uri.Query.IndexOf("request_ids");
            if (index != -1)
            {
                // Example: Query "?request_ids=11,22" gives the tail "request_ids=11,22", and the
                // text after its '=' is "11,22".
                string requestIds = uri.Query.Substring(index);
                string ids = requestIds.Substring(requestIds.IndexOf('=') + 1);
                ProcessDLAppRequests(ids);
            }
        }
        else if (uri.Scheme.StartsWith("wbc"))
        {
            // Takes the value between the first '=' and the first '&', or the end of the query.
            // "?ref=abc&x=1" gives sidx 4, eix 8 and Substring(5, 3) = "abc". "?ref=abc" gets eix
            // 8 from Length and the same result.
            int eix = uri.Query.IndexOf('&');
            int sidx = uri.Query.IndexOf('=');
            if (eix == -1)
                eix = uri.Query.Length;
            referral = uri.Query.Substring(sidx + 1, eix - sidx - 1);
        }      
    }

    // FACEBOOK LOGOUT BUG
    // There's a bug on FB SDK if the login state changes we'll not 
    // get the callback
    // This is a workaround for this issue
    // Need to call it when the app gains focus and if previously was offline
    private void CheckLoginStatusChanged()
    {
        // Only the change from logged out to logged in is handled here.
        if (currentSignedUser == null && FB.IsLoggedIn)
        {
            string loginUser = AccessToken.CurrentAccessToken.UserId;
            currentSignedUser = loginUser;
            EventPublisher.Instance.notifyEvent(GameEvent.FB_LOGINEVENT);
        }
    }

    private void ProcessDLAppRequests(string deepLinkIds)
    {
        // Example: "11,22" with 11 already pending records both ids in deepLinkRequests, adds 22
        // as a null placeholder and queries only "22".
        string[] reqIds = deepLinkIds.Split(',');
        StringBuilder queryReqIds = new StringBuilder();
        foreach (string requestId in reqIds)
        {
            deepLinkRequests.Add(requestId);
            if (!pendingRequests.ContainsKey(requestId))
            {
                pendingRequests.Add(requestId, null);
                queryReqIds.Append(requestId);
                queryReqIds.Append(',');
            }
        }
        // Drops the trailing comma.
        if (queryReqIds.Length > 0)
            queryReqIds.Remove(queryReqIds.Length - 1, 1);
        string ids = queryReqIds.ToString();
        // While another fetch is running, the new placeholders stay null until some later response
        // includes their ids.
        if (ids.Length > 0 && retrievingRequests != REQ_RETRIEVING)
        {
            retrievingRequests = REQ_RETRIEVING;
            API("/?ids=" + ids, HttpMethod.GET, FBDeepLinkRequests);
        }
    }

    // Called whenever we get a new deep link request
    // or when we get a list of pending requests
    private void ProcessAppRequests()
    {
        // Check that requests are retrieved
        if ((retrievingRequests & REQ_RETRIEVED) == 0)
            return;

        // and are retrieving finished
        if ((retrievingRequests & REQ_RETRIEVING) != 0)
            return;

        // No need to process if not requests
        if (pendingRequests.Count == 0)
            return;

        // Users information is valid
        if (string.IsNullOrEmpty(Singleton<PlayerData>.Instance.Player.fbUserID))
            return;
        
        if (ChallengeClient.Instance.SocialID == null)
            return;
    }

    private void HandleAppRequest(object appRequest)
    {
        FbAppRequest fbReq = new FbAppRequest();
        fbReq.ParseFromJSON(appRequest);
        // New request
        if (!pendingRequests.ContainsKey(fbReq.reqId))
        {
            pendingRequests.Add(fbReq.reqId, fbReq);
            // Invites are tracked separately so RemovePendingInvites can delete them.
            if (fbReq.data.kind == "invite")
                pendingInvites.Add(fbReq.reqId);
        }
        // Update request (ids request are cached so they are empty)
        else if (pendingRequests[fbReq.reqId] == null)
        {
            // A deep-link placeholder is filled here. Invite tracking is added now because the
            // kind was unknown until this response.
            if (fbReq.data.kind == "invite")
                pendingInvites.Add(fbReq.reqId);
            
            pendingRequests[fbReq.reqId] = fbReq;
        }
        else
        {
            // Already-known requests are refreshed without adding them to pendingInvites again.
            pendingRequests[fbReq.reqId] = fbReq;
        }
    }

    private void FBDeepLinkRequests(IGraphResult result)
    {
        // Set before the result is checked, so a failed fetch still leaves the REQ_RETRIEVING
        // state and allows a new fetch.
        retrievingRequests = REQ_RETRIEVED;
        if (string.IsNullOrEmpty(result.Error))
        {
            // Expects a "data" list in the response. FbAppRequest.ParseFromJSON parses each
            // element.
            List<object> reqs = result.ResultDictionary["data"] as List<object>;
            foreach (object appRequest in @reqs)
                HandleAppRequest(appRequest);
        }
        else
        {
            DbgUtil.Error("FAILED TO RETRIEVE PENDING REQUESTS");
        }
    }
}
