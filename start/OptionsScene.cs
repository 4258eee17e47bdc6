// The menu scene's options, social and notification parts, built with the game's classes: the options
// screen (gym name, Facebook button), the top bar's gym bar, the Facebook link watcher, the friends
// screen (its list and invite buttons need a Facebook session), the contents of
// the placement and rating dialogs, the toasts, the menu bar's badges and the feature-unlocked popups of
// the game-event trigger.
using UnityEngine;
using static BootScene;

public static class OptionsScene
{
	public static void Build(GameObject root, MainMenu main)
	{
		GameObject options = View(root, "main/Options");
		ChangeUsername nick = options.AddComponent<ChangeUsername>();
		options.AddComponent<OptionsController>().userName = nick;
		nick.btnConfirm = Child(options, "ibtn_confirm").AddComponent<UIImageButtonEx>();
		nick.txtError = Label(options, "txt_error");
		nick.inputField = Child(options, "input").AddComponent<UIInput>();
		nick.inputField.label = Label(options, "input/txt");
		FbLoginButton fb = Child(options, "btn_facebook").AddComponent<FbLoginButton>();
		fb.label = Label(fb.gameObject, "txt");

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
			Child(main.friends, b + "/button").AddComponent<BoxCollider>();
			Child(main.friends, b + "/button").AddComponent<UIImageButtonEx>();
			Child(main.friends, b + "/button/img").AddComponent<UISprite>();
		}

		GameObject placement = UIManager.Find("dialogs/PlacementDialog");
		Label(placement, "txt_text");
		Label(placement, "btn_link/text");
		GameObject rate = UIManager.Find("dialogs/RateDialog");
		rate.AddComponent<RatingDialog>();
		Label(rate, "txt_title");
		Label(rate, "txt_body");

		UIToast toast = Child(root, "UIToast").AddComponent<UIToast>();
		toast.anchor = toast.transform;
		toast.toastView = View(toast.gameObject, "view");
		toast.toastView.AddComponent<UIPanel>();
		toast.toastView.AddComponent<BoxCollider>();
		Label(toast.toastView, "txt_title");
		Label(toast.toastView, "txt_message");

		Badge<MissionBubbleCount>(root, "MenuBar/tab_missions/badge");
		Badge<SoldCharactersAdvertise>(root, "MenuBar/tab_market/badge");

		GameEventsTrigger trigger = (GameEventsTrigger)Object.FindObjectOfType(typeof(GameEventsTrigger));
		trigger.tutorMarketUnlocked = Unlocked(root, "dialogs/TutorMarketUnlocked", GameFeature.MARKET);
		trigger.tutorBettingUnlocked = Unlocked(root, "dialogs/TutorBettingUnlocked", GameFeature.BETTING);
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
