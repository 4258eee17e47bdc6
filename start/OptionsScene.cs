// The menu scene's options, social and notification parts, built with the game's classes: the options
// screen (gym name, Facebook button), the top bar's gym bar, the Facebook link watcher, the friends
// screen (its list and invite buttons need a Facebook session) with the friends list, a friend's gym and
// the invite screen they open, the contents of the placement and rating dialogs with their buttons, the
// toasts (a tap opens their screen), the menu bar's badges, the feature-unlocked popups of the game-event
// trigger, the version panel in the options and the missions screen (its rows redeem their mission's reward).
using UnityEngine;
using static BootScene;

public static class OptionsScene
{
	public static void Build(GameObject root, MainMenu main, GameEventsTrigger trigger)
	{
		GameObject options = View(root, "main/Options");
		ChangeUsername nick = options.AddComponent<ChangeUsername>();
		options.AddComponent<OptionsController>().userName = nick;
		nick.btnConfirm = Button(options, "ibtn_confirm").GetComponent<UIImageButtonEx>();
		nick.txtError = Label(options, "txt_error");
		nick.inputField = Child(options, "input").AddComponent<UIInput>();
		nick.inputField.label = Label(options, "input/txt");
		FbLoginButton fb = Child(options, "btn_facebook").AddComponent<FbLoginButton>();
		fb.gameObject.AddComponent<BoxCollider>();
		fb.label = Label(fb.gameObject, "txt");
		GameObject version = Child(options, "VersionPanel");
		Label(version, "version");
		Label(version, "build");
		version.AddComponent<VersionPanel>();

		GymBar bar = Child(root, "TopBar/GymBar").AddComponent<GymBar>();
		bar.playerName = Label(bar.gameObject, "txt_name");
		bar.picture = Picture(bar.gameObject);
		bar.boxer_counter = Label(bar.gameObject, "txt_boxers");
		bar.bronze_counter = Label(bar.gameObject, "txt_bronze");
		bar.silver_counter = Label(bar.gameObject, "txt_silver");
		bar.gold_counter = Label(bar.gameObject, "txt_gold");
		Label(bar.gameObject, "GymPower/value");
		main.gameObject.AddComponent<FbConnect>();
		main.friends.AddComponent<FacebookFriendSelector>();
		main.friends.AddComponent<FriendsMenu>();
		foreach (string b in new[] { "friendsList", "friendsInvite" }) {
			Child(main.friends, b).AddComponent<GrayWidgets>();
			GameObject button = Button(main.friends, b + "/button");
			Child(button, "img").AddComponent<UISprite>();
			ActivateScreen open = button.AddComponent<ActivateScreen>();
			open.target = b == "friendsList" ? FriendsList(root) : FriendsInvite(root);
			open.screenType = UIManager.OpenMode.SubPanel;
		}

		GameObject placement = UIManager.Find("dialogs/PlacementDialog");
		Label(placement, "txt_text");
		Label(placement, "btn_link/text");
		OnClick(placement, Button(placement, "btn_link"), "OnLink");
		OnClick(placement, Button(placement, "ibtn_close"), "OnClosed");
		GameObject rate = UIManager.Find("dialogs/RateDialog");
		rate.AddComponent<RatingDialog>();
		Label(rate, "txt_title");
		Label(rate, "txt_body");
		OnClick(rate, Button(rate, "ibtn_rate"), "OnRateApp");
		OnClick(rate, Button(rate, "ibtn_decline"), "OnDeclineRate");

		UIToast toast = Child(root, "UIToast").AddComponent<UIToast>();
		toast.anchor = toast.transform;
		toast.toastView = View(toast.gameObject, "view");
		toast.toastView.AddComponent<UIPanel>();
		toast.toastView.AddComponent<BoxCollider>();
		Label(toast.toastView, "txt_title");
		Label(toast.toastView, "txt_message");
		OnClick(toast.gameObject, toast.toastView, "OnToastImpression");

		Badge<MissionBubbleCount>(root, "MenuBar/tab_missions/badge");
		Badge<SoldCharactersAdvertise>(root, "MenuBar/tab_market/badge");

		trigger.tutorMarketUnlocked = Unlocked(root, "dialogs/TutorMarketUnlocked", GameFeature.MARKET);
		trigger.tutorBettingUnlocked = Unlocked(root, "dialogs/TutorBettingUnlocked", GameFeature.BETTING);
		Missions(main);
	}

	/// <summary>The missions screen: its counter, close button, "no missions" notice and a list of mission rows.</summary>
	static void Missions(MainMenu main)
	{
		GameObject view = main.missions;
		view.AddComponent<BoxCollider>();
		view.AddComponent<ListView>();
		MissionListView missions = view.AddComponent<MissionListView>();
		missions.missionCounter = Label(view, "txt_counter");
		missions.btnClose = Button(view, "ibtn_close");
		ActivateScreen close = missions.btnClose.AddComponent<ActivateScreen>();
		close.target = main.mainPage;
		close.screenType = UIManager.OpenMode.Panel;
		missions.noMissions = Baloon(view, "no_missions");
		missions.scrollView = Scroll(view, "scroll");
		GameObject grid = Child(missions.scrollView, "grid");
		grid.AddComponent<UIGrid>();
		for (int i = 0; i < 4; i++) {
			GameObject row = Child(grid, "Item" + i);
			MissionListItem item = row.AddComponent<MissionListItem>();
			item.btnRedeem = Button(row, "ibtn_redeem").GetComponent<UIImageButtonEx>();
			UIEventListener.Get(item.btnRedeem.gameObject);
			item.txtMission = Label(row, "txt_mission");
			item.txtDesc = Label(row, "txt_desc");
			item.reward = Price(row, "reward");
			Child(row, "img_icon").AddComponent<UISprite>();
		}
	}

	/// <summary>
	/// The friends who play (FriendListController): a row per friend with name, gym, score, picture and
	/// the button that opens the friend's gym (FriendCharactersList, like ParticipantGym).
	/// </summary>
	static GameObject FriendsList(GameObject root)
	{
		GameObject view = View(root, "main/FriendsList");
		FriendListController list = view.AddComponent<FriendListController>();
		list.noFriends = Child(view, "no_friends");
		list.scrollView = Scroll(view, "ScrollView").GetComponent<UIDraggablePanel>();
		list.friendsPicker = Rows<MultiColWrapped>(list.scrollView.gameObject, "list", 4, row => {
			FriendListItem item = row.AddComponent<FriendListItem>();
			item.fbName = Label(row, "txt_name");
			item.gymName = Label(row, "txt_gym");
			item.points = Label(row, "txt_points");
			item.picture = Picture(row);
			item.btnDetails = Button(row, "ibtn_details");
		});
		list.friendsPicker.numColPerRow = 1;

		GameObject gym = list.charactersView = View(root, "main/FriendGym");
		FriendCharactersList boxers = gym.AddComponent<FriendCharactersList>();
		boxers.friendsDetails = Child(gym, "friend").AddComponent<SelectedFriendInfo>();
		boxers.friendsDetails.friendName = Label(gym, "friend/txt_name");
		boxers.friendsDetails.friendPicture = Picture(boxers.friendsDetails.gameObject);
		boxers.scrollView = Scroll(gym, "ScrollView").GetComponent<UIDraggablePanel>();
		boxers.listView = Child(boxers.scrollView.gameObject, "Grid").AddComponent<UIGrid>();
		boxers.listView.gameObject.AddComponent<UICenterOnChild>();
		boxers.itemPrefab = Child(root, "Prefabs/BoxerDetails");
		boxers.stage = BoxersScene.Stage(gym, "CameraLarge");
		BoxerTexture(gym, "BoxerTexture");
		return view;
	}

	/// <summary>The friends to invite (FacebookFriendsInviteController): a row per friend with its check marks.</summary>
	static GameObject FriendsInvite(GameObject root)
	{
		GameObject view = View(root, "main/FriendsInvite");
		FacebookFriendsInviteController invite = view.AddComponent<FacebookFriendsInviteController>();
		invite.btnInvite = Button(view, "ibtn_invite").GetComponent<UIImageButtonEx>();
		invite.btnClear = Button(view, "ibtn_clear").GetComponent<UIImageButtonEx>();
		Child(view, "no_friends");
		invite.friendsPicker = Rows<MultiColWrapped>(Scroll(view, "ScrollView"), "list", 4, row => {
			FriendsListInviteItemFb item = row.AddComponent<FriendsListInviteItemFb>();
			item.fbName = Label(row, "txt_name");
			item.picture = Picture(row);
			item.checkOff = Child(row, "check_off");
			item.checkOn = Child(row, "check_on");
			item.checkOn.AddComponent<UISprite>();
			OnClick(row, Button(row, "ibtn_check"), "OnCheckPressed");
		});
		invite.friendsPicker.numColPerRow = 1;
		return view;
	}

	/// <summary>A counter on a tab: its bubble sprite and number.</summary>
	static void Badge<T>(GameObject root, string path) where T : Component
	{
		GameObject badge = Child(root, path);
		badge.AddComponent<T>();
		Child(badge, "img").AddComponent<UISprite>();
		Label(badge, "txt");
	}
}
