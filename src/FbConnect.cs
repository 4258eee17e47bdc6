/*
 * Polls the Facebook login state each frame and links the game profile to the Facebook account on
 * a first login. The state field drives Update: CHECK_EVENTS watches for login changes,
 * CONNECTING_FACEBOOK waits for pending invitations to be fetched, and LINKING_ACCOUNT idles until
 * the server's link callback arrives. The callback and the dialog handlers either return the
 * machine to CHECK_EVENTS, logging out on failure or cancel, or reset the game when a different
 * account is confirmed.
 */
using UnityEngine;


public class FbConnect: MonoBehaviour {

	public enum ConnectionState {
		CONNECTING_FACEBOOK,
		LINKING_ACCOUNT,
		SUCCESS,
		FAILED,
		CHECK_EVENTS,
		NONE
	}

	private UISpinner spinner;
	private ConnectionState connectionState;
	/// <summary>
	/// Starts false, so a player already logged in when this component starts is handled on the
	/// first CHECK_EVENTS frame.
	/// </summary>
	private bool signedToFacebook;

	public System.Action<ConnectionState> OnEventDelegate;

	void Start() {
		ChallengeClient.Instance.LinkCallback += LinkCallback;
		spinner = new UISpinner();
		connectionState = ConnectionState.CHECK_EVENTS;
	}

	void OnDestroy() {
		ChallengeClient.Instance.LinkCallback -= LinkCallback;
	}

	// Check for available social invitations and pending link events.
	void  Update() {
		// Setting NONE before the switch keeps the CONNECTING_FACEBOOK branch from touching a null
		// wrapper. Update itself never leaves NONE; only the link callback and dialog handlers set
		// CHECK_EVENTS again.
		if (FacebookWrapper.Instance == null) {
			connectionState = ConnectionState.NONE;
		}

		switch(connectionState) {
		case ConnectionState.CONNECTING_FACEBOOK:
			if (!FacebookWrapper.Instance.isFetchingRequests) {
                string fromUserId = FacebookWrapper.Instance.GetAcceptedInvitation();
                ChallengeClient.Instance.LinkUserProfile(FacebookWrapper.CurrentUser, FacebookWrapper.accessToken, fromUserId);
				ChangeState(ConnectionState.LINKING_ACCOUNT);
			}
			break;
		case ConnectionState.CHECK_EVENTS:
			// Check for Facebook connection or disconnection
			if (FacebookWrapper.isLoggedIn != signedToFacebook) {
				signedToFacebook = FacebookWrapper.isLoggedIn;
				// If the logged-in id matches the stored one, nothing happens. A logout only
				// updates signedToFacebook.
				if (signedToFacebook) {
                    string fbUserId = Singleton<PlayerData>.Instance.Player.fbUserID;
					if (string.IsNullOrEmpty(fbUserId)) {
						// This is a first FB link, get the relationship from the server
						ShowConnecting();
						FacebookWrapper.Instance.FetchPendingRequests();
						ChangeState(ConnectionState.CONNECTING_FACEBOOK);
					}
					else if (fbUserId != FacebookWrapper.CurrentUser) {
						// Account changed
						ResetGame();
					}
				}
			}
			break;
		}
	}
					
	void ChangeState(ConnectionState newState) {
		connectionState = newState;
	}

	public void ShowConnecting() {
		spinner.Show();
	}

	void HideConnecting() {
		spinner.Hide();
	}

	void	ResetGame() {
		GameManager.Instance.ResetGame();
	}

	/// <summary>
	/// Subscribed in Start. Result 0 is success, 11 asks whether to switch profile, and any other
	/// value shows an error.
	/// </summary>
	void LinkCallback(int result, object linkData) {
		HideConnecting();

		if (result == 0) {
			Singleton<RewardManager>.Instance.GenerateInstallReward(Singleton<PlayerData>.Instance.Player.invitedByUser);
			Singleton<FacebookWrapper>.Instance.DeletePendingRequests();
			ChangeState(ConnectionState.CHECK_EVENTS);
		}
		else {
			
			switch (result) {
			case 11:
				UIManager.ShowDialogMessage(TextManager.GetText("WRN_profile_change"), gameObject, "OnChangeProfileConfirm", "OnChangeProfileCancel");
				break;
			default:
				DbgUtil.Error("Facebook connection failed. Error " + result.ToString());
				UIManager.ShowLocalizedAlert("ERR_fb_connect", gameObject, "OnFBConnectErrorClosed");
				break;
			}
		}
	}

	/// <summary>
	/// These handler names are passed as strings to the dialog calls above, so renaming one means
	/// changing the matching string. Logging out lets CHECK_EVENTS see the change, so a later login
	/// runs the link again.
	/// </summary>
	void OnFBConnectErrorClosed(GameObject dlg) {
		FacebookWrapper.Instance.Logout();
		ChangeState(ConnectionState.CHECK_EVENTS);
	}

	void OnChangeProfileCancel(GameObject go) {
		FacebookWrapper.Instance.Logout();
		ChangeState(ConnectionState.CHECK_EVENTS);
	}

	void OnChangeProfileConfirm(GameObject go) {
		ResetGame();
	}
}
