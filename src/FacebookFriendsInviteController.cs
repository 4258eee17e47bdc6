/*
 * Lets the player pick Facebook friends who don't have the game and send them app invites. The
 * invitable list comes from FacebookWrapper's cache, fetched when empty, and is shown sorted by
 * name with each friend not yet invited preselected; numSelected tracks how many are selected.
 * Invites go out in chunks of at most MAX_INVITEE ids. Each successful reply marks its friends as
 * invited and starts the next chunk from lastFriensInvited, until no selection is left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FacebookFriendsInviteController: MonoBehaviour {
	private const int pageSize = 500;
	/// <summary>
	/// Upper bound on ids per app request, also used as the initial capacity of the per-chunk
	/// lists.
	/// </summary>
	private const int MAX_INVITEE = 50;
	
	private List<MultiFbSelectObject> friendList;
	List<string> sendTo = new List<string>(MAX_INVITEE);
	List<MultiFbSelectObject> processed = new List<MultiFbSelectObject>(MAX_INVITEE);
	public bool autoPageFriends = false;

	public UIImageButtonEx btnInvite;
	public UIImageButtonEx btnClear;
	
	public MultiColWrapped friendsPicker;

	private bool started = false;
	private UISpinner spinner;
	int numSelected;
	private string friendData;
	int lastFriensInvited;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(btnInvite.gameObject).onClick = OnFriendInvite;
		UIEventListener.Get(btnClear.gameObject).onClick = OnClear;

		started = true;
		spinner = new UISpinner();

		// Data attached to every request: the player's user id and the kind "invite", serialized
		// to JSON once in Start.
		var optionDic = new Dictionary<String, System.Object>();
		optionDic.Add("user", Singleton<PlayerData>.Instance.Player.userID);
		optionDic.Add("kind", "invite");
		friendData = BC_JsonExtensions.toJson(optionDic);

		LoadFriendData();
	}
	
	private void RefreshContents () {
		if (started) {LoadFriendData();}
	}

	private void OnClosing() {
		spinner.Hide();
	}

	private void LoadFriendData() {
		// Session 20: Invitation of Friends
		Tutorial.Instance.ShowHelpScreem(TutorText.HELP_FRIENDS_INVITE);

		// While the cache field is null, the spinner shows and the buttons stay hidden until
		// FriendCallback fills the list; otherwise the cached friends are shown directly.
		if (FacebookWrapper.FriendsCache.fbFriendsWithoutGame == null) {
			spinner.Show();
			btnInvite.gameObject.SetActive(false);
			btnClear.gameObject.SetActive(false);
			FacebookWrapper.Instance.getInvitableFriends (100, FriendCallback);
		} else {
			FillItemList ();
		}
	}
	
	private void FriendCallback() {
		spinner.Hide();
		FillItemList();
	}

	private void ShowNoFriends(bool show) {
		transform.FindChild("no_friends").gameObject.SetActive(show);
		btnInvite.gameObject.SetActive(!show);
		btnClear.gameObject.SetActive(!show);
	}

	#region FACEBOOK_FRIENDS
	private void FillItemList(){
		if(FacebookWrapper.FriendsCache.HasFriendsToInvite == false) {
			ShowNoFriends(true);
		} else {

			ShowNoFriends(false);
			numSelected = 0;
			friendList = new List<MultiFbSelectObject> (FacebookWrapper.FriendsCache.fbFriendsWithoutGame.Count);
			foreach (FbUserInfo info in FacebookWrapper.FriendsCache.fbFriendsWithoutGame) {
				// Only friends not yet invited start selected, so the count matches the number of
				// selected items.
				friendList.Add (new MultiFbSelectObject (info, !info.inviteSent));
				if(info.inviteSent == false){
					numSelected++;
				}
			}

			// Sorting runs after every entry is built, so the display order depends only on names,
			// compared with culture-sensitive String.Compare.
			friendList.Sort ((MultiFbSelectObject x, MultiFbSelectObject y) => { return String.Compare (x.info.name, y.info.name); });

			friendsPicker.SetContents (friendList, false);
		}
	}
	
	/// <summary>
	/// Flips one friend's flag and keeps numSelected in step with it.
	/// </summary>
	private void OnItemSelected(MultiFbSelectObject fbUser) {
		if(fbUser.selected) {
			fbUser.selected = false;
			numSelected--;
		} else {
			fbUser.selected = true;
			numSelected++;
		}
	}

	
	void OnClear(GameObject btn){
		numSelected = 0;
		foreach (MultiFbSelectObject item in friendList) {
			item.selected = false;
		}
		friendsPicker.Refresh();
	}


	void OnFriendInvite(GameObject go) {
		if(numSelected == 0) {
			UIManager.ShowLocalizedAlert("TXT_fb_min_friend_select", null, "OnDialogClosed");
			return;
		}
		
		Singleton<PlayerData>.Instance.Tutorial.SetFTE(FirstTimeEvent.FriendsInvite);
		Analytics.SendDesignEvent (Analytics.EventArea.GP, numSelected, "FRIENDS", "InviteNew", "Invite");

		// Restarts the scan at the first friend. The spinner pushed here is popped on completion,
		// on failure or on cancel.
		lastFriensInvited = 0;
		UIManager.Instance.Spinner.Push();
		SendInviteChunck();
	}

	private void SendInviteChunck() {
		sendTo.Clear();
		processed.Clear();

		if (numSelected > 0) {
			// Scans forward from where the last chunk stopped, skipping unselected friends, until
			// 50 ids are gathered or the list ends. With 120 selected friends this sends 50, 50
			// and 20, and the fourth call finds numSelected at 0 and finishes.
			while (lastFriensInvited < friendList.Count && sendTo.Count < MAX_INVITEE) {
				MultiFbSelectObject item = friendList [lastFriensInvited];
				if (item.selected) {
					sendTo.Add (item.info.fbUserId);
					processed.Add (item);
				}
				++lastFriensInvited;
			}
			if (sendTo.Count > 0) {
				FB.AppRequest (TextManager.GetText ("TXT_invitation_facebook"), sendTo.ToArray (), null, null, null, friendData, string.Empty, FBRequestCallback);
			}
		} else {
			OnRequestProcessed (true);
		}
	}

	
	void OnRequestProcessed(bool success){
		UIManager.Instance.Spinner.Pop();
		
		if(success){
			UIManager.Instance.Back();
		}else{
			UIManager.ShowLocalizedAlert("ERR_fb_sendinvite", null, "OnDialogClosed");
		}
	}

	private void FBRequestCallback(FBResult result) {
		if(result.Error == null) {
			var md = BC_Json.op.Deserialize(result.Text) as Dictionary<string, object>;
			// A reply containing "cancelled" stops the sequence without marking anyone. Otherwise
			// each friend in this chunk is marked invited and deselected before the next chunk is
			// sent.
			if(!md.ContainsKey("cancelled")) {
				// Update sent invite on friends that were listed
				foreach (MultiFbSelectObject item in processed) {
					item.info.inviteSent = true;
					item.selected = false;
					numSelected--;
				}
				SendInviteChunck();
			} else {
				UIManager.Instance.Spinner.Pop();
			}
		} else {
			OnRequestProcessed(false);
		}
	}

	#endregion FACEBOOK_FRIENDS
}
