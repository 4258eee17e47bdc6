/*
 * Opens the mobile app-invite dialog with a link built from the configured host format, dims the
 * screen and blocks input while the dialog is up, and restores both when the result arrives.
 * onSelectorShow is raised with true when the dialog opens and with false when it closes.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

using UnityEngine;

public class FacebookFriendSelector : MonoBehaviour {
	public Action<bool> onSelectorShow;
	
	public int max_recipients = 25;
	
	enum Filter {
		NONE = 0,
		APP_USER = 1,
		APP_NON_USER = 2
	};
	
	private readonly string[] filters = { "None (default)", "app_users", "app_non_users" };

	private List<object> friendFilters = new List<object>(5);

	void Start () {
	
	}
	
	public void ShowFriendSelector()
	{
		friendFilters.Clear();        	
		friendFilters.Add(filters[(int)Filter.APP_NON_USER]);
		
		UIManager.Instance.BlackEffect.Push();
		UIManager.Instance.InputControl.Push();
		
		// applinkhost is a format string: {0} receives the backend host, {1} the player's id and
		// {2} the platform name.
		string host = Singleton<GameDatabase>.Instance.Configuration.applinkhost;
		
		FB.Mobile.AppInvite(
			new Uri( string.Format(host, "game-backend.example", Singleton<PlayerData>.Instance.Player.userID, PlatformUtils.CurrentPlatformName())),
			null,
			HandleResponse);
		
		if(onSelectorShow != null) {
			onSelectorShow( true );
		}
	}
	
	private void HandleResponse(IAppInviteResult result)
	{
		// Pops in the reverse order of the pushes made in ShowFriendSelector.
		UIManager.Instance.InputControl.Pop();
		UIManager.Instance.BlackEffect.Pop();
		
		if (result.Error != null) {
			UIManager.ShowLocalizedAlert("ERR_fb_sendinvite", null, "OnDialogClosed");
		}
		
		if(onSelectorShow != null) {
		   	onSelectorShow( false );
		}
	}
	
	private void FBRequestCallback(IAppRequestResult result) 
	{
		UIManager.Instance.InputControl.Pop();
		UIManager.Instance.BlackEffect.Pop();
		
		// A cancelled request shows no alert, but the UI is still restored and listeners are told
		// the dialog closed.
		if(result.Cancelled) {
		}else if(result.Error != null) {
			UIManager.ShowLocalizedAlert("ERR_fb_sendinvite", null, "OnDialogClosed");
		}
		
		if(onSelectorShow != null) {
		   	onSelectorShow( false );
		}
	}
}
