/*
 * Enables and ungrays the friend list and invite buttons only while Facebook is logged in.
 * RefreshContents caches the login flag, may show a help screen, then updates the buttons; Update
 * polls the login state each frame and redoes the buttons only when it differs from the cached
 * flag.
 */
using UnityEngine;

public class FriendsMenu : MonoBehaviour 
{
	private bool signedToFacebook;
	
	void Start()
	{
		GetComponent<FacebookFriendSelector>().onSelectorShow = OnSelectorShown;
	}
	
	public void RefreshContents()
	{
		signedToFacebook = FacebookWrapper.isLoggedIn;
		
		// The help screen appears only when there is neither a live Facebook session nor a stored
		// Facebook user id for the player.
		if (!signedToFacebook && string.IsNullOrEmpty(Singleton<PlayerData>.Instance.Player.fbUserID))
	        SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_FRIENDS_NO_FB, true);

		UpdatePageContents();
		
		Analytics.SendDesignEvent(Analytics.EventArea.GP, "FRIENDS", "View");
	}

	private void UpdatePageContents()
	{
		UpdateButtons();
	}
	
	public void Update()
	{
		bool newLoggedState = FacebookWrapper.isLoggedIn;
		if(newLoggedState != signedToFacebook)
		{
			signedToFacebook = FacebookWrapper.isLoggedIn;
			UpdateButtons();
		}
	}
	
	private void UpdateButtons()
	{
		transform.Find("friendsList").GetComponentInChildren<UIImageButtonEx>().isEnabled = signedToFacebook;
		transform.Find("friendsInvite").GetComponentInChildren<UIImageButtonEx>().isEnabled = signedToFacebook;

		transform.Find("friendsList").GetComponent<GrayWidgets>().SetWidgetGrayed(!signedToFacebook);
		transform.Find("friendsInvite").GetComponent<GrayWidgets>().SetWidgetGrayed(!signedToFacebook);
	}
	
	private void OnSelectorShown(bool shown)
	{
	}
	
	
	void OnFbInvite(GameObject btn)
	{
		GetComponent<FacebookFriendSelector>().ShowFriendSelector();
	}

}
