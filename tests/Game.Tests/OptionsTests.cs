using System;
using GameServer;
using J = System.Collections.Generic.Dictionary<string, object>;
using UnityEngine;
using Xunit;

/// <summary>
/// Options, social and notifications against the stand-in server: the gym name, the Facebook button
/// (logged out: its login is cancelled), placements, feature unlocks, the rating prompt, toasts and badges.
/// </summary>
[Collection("Headless")]
public class OptionsTests : GameTest
{
	Player player;

	/// <summary>Boots this test's device (the first boot registers the player) and syncs /me/data after edit.</summary>
	void Boot(Action<Player> edit = null)
	{
		player = TestGame.BootPlayer(dataPath);
		if (edit != null)
			Sync(edit);
	}

	void Sync(Action<Player> edit)
	{
		lock (Store.Sync)
			edit(player);
		Assert.True(TestGame.Send(PlayerData.Instance.Syncronize()));
	}

	static GameObject ShowOptions()
	{
		GameObject options = UIManager.Find("main/Options");
		UIManager.ShowView(options, UIManager.OpenMode.SubPanel);
		Headless.RunFrames(1);
		return options;
	}

	static string Text(GameObject root, string path)
	{
		return root.transform.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheGymNameChangedInTheOptionsIsKeptByClientAndServer()
	{
		Boot(p => p.Tutorial = 15);
		GameObject options = ShowOptions();
		ChangeUsername nick = options.GetComponent<ChangeUsername>();
		Assert.Equal(player.Name, nick.inputField.text);

		// Three characters are too few: refused before any request.
		nick.inputField.text = "abc";
		TestGame.Tap(nick.btnConfirm.gameObject);
		Assert.True(nick.txtError.gameObject.activeSelf);
		nick.inputField.text = "Iron Gym";
		TestGame.Tap(nick.btnConfirm.gameObject);
		Assert.True(TestGame.RunUntil(() => !options.activeSelf));
		Assert.Equal("Iron Gym", player.Name);
		Assert.Equal("Iron Gym", PlayerData.Instance.Player.playerName);
		UserProfile saved = new UserProfile();
		saved.LoadFromPrefs();
		Assert.Equal("Iron Gym", saved.playerName);
		GameObject bar = GameObject.Find("UIRoot/TopBar/GymBar");
		bar.SendMessage("RefreshContents");
		Assert.Equal("iron gym", Text(bar, "txt_name"));
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void AFacebookLoginIsCancelledAndLinksNothing()
	{
		Boot();
		FbLoginButton fb = ShowOptions().GetComponentInChildren<FbLoginButton>();
		TestGame.Tap(fb.gameObject);
		Headless.RunFrames(10);
		Assert.False(FacebookWrapper.isLoggedIn);
		Assert.Equal(TextManager.GetText("TXT_fb_connect"), fb.label.text);
		Assert.Null(player.FbUserId);
		Assert.Null(PlayerData.Instance.Player.fbUserID);
		// Cancelled is no error: no alert.
		Assert.False(UIManager.Find("dialogs/Dialog").activeSelf);
	}

	[Fact]
	public void LoggedOutTheFriendsTabOffersNeitherListNorInvites()
	{
		Boot();
		GameObject.Find("UIRoot/MenuBar").GetComponent<MenuBar>().ActivateTab("tab_friends");
		Headless.RunFrames(1);
		Assert.Equal("Friends", UIManager.Instance.CurrentPanel);
		foreach (string b in new[] { "friendsList", "friendsInvite" }) {
			Transform button = MainMenu.GetInstance().friends.transform.Find(b);
			Assert.False(button.GetComponentInChildren<UIImageButtonEx>().isEnabled);
			Assert.Equal(0.5f, button.GetComponentInChildren<UISprite>().color.r);
		}
	}

	[Fact]
	public void AnActivePlacementIsShownUntilSeen()
	{
		Boot();
		lock (Store.Sync)
			player.Placements.Add(new J { ["contentId"] = "P1", ["name"] = Placements.MAIN_MENU_PLC, ["text"] = "New season!", ["link"] = "", ["active"] = true });
		Assert.True(TestGame.Send(Placements.Instance.RequestContents()));

		// As the menu does after its bonus popups.
		bool closed = false;
		Assert.True(Placements.ShowMainMenu(() => closed = true));
		GameObject dialog = UIManager.Find("dialogs/PlacementDialog");
		Headless.RunFrames(1);
		Assert.True(dialog.activeSelf);
		Assert.Equal("New season!", Text(dialog, "txt_text"));
		Assert.False(dialog.transform.Find("btn_link").gameObject.activeSelf);
		dialog.SendMessage("OnClosed");
		Assert.True(closed);
		Assert.False(dialog.activeSelf);
		Assert.True(TestGame.RunUntil(() => !(bool)player.Placements[0]["active"]));

		Boot();
		Assert.False(Placements.ShowMainMenu(null));
	}

	[Fact]
	public void EnoughWinsUnlockTheMarketThroughItsPopupOnce()
	{
		int wins = 0, market = 1 << (int)GameFeature.MARKET;
		Boot(p => p.Stats["totalArenaWins"] = wins = GameDatabase.Instance.Configuration.marketUnlockVictories);
		// As the boot does once synced.
		PlayerData.Instance.CheckFeatureUnlocked();
		Assert.False(PlayerData.Instance.Features.ShouldNotifyUnlockedFeature(GameFeature.BETTING));
		MainMenu.GetInstance().GoToMainPage();
		GameObject popup = UIManager.Find("dialogs/TutorMarketUnlocked");
		Assert.True(TestGame.RunUntil(() => popup.activeSelf));
		popup.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => (player.Locks & market) != 0 && !popup.activeSelf));
		Assert.True(PlayerData.Instance.Features.IsUnlocked(GameFeature.MARKET));

		// The next session gets the bits from /me/data: unlocked, not announced again.
		Boot();
		Assert.Equal(wins, PlayerData.Instance.Stats.GetTotalArenaWins());
		Assert.True(PlayerData.Instance.Features.IsUnlocked(GameFeature.MARKET));
		Assert.True(PlayerData.Instance.Features.IsLocked(GameFeature.BETTING));
		Assert.False(PlayerData.Instance.Features.HasPendingUnlock);
	}

	[Fact]
	public void TheSecondWinAsksForARatingAndARatingIsNotAskedAgain()
	{
		Boot(p => p.Stats["totalWins"] = 2);
		GameObject dialog = UIManager.Find("dialogs/RateDialog");
		EventPublisher.Instance.notifyEvent(GameEvent.CHALLENGE_MATCH_WON);
		// As the challenge list does when back from the match.
		RateUs.Instance.ShowRateApp();
		Headless.RunFrames(1);
		Assert.True(dialog.activeSelf);
		Assert.Equal(TextManager.GetFormattedText("TXT_rateus_first", player.Name), Text(dialog, "txt_body"));
		dialog.SendMessage("OnRateApp", dialog);
		Assert.False(dialog.activeSelf);
		Assert.Equal(1, PlayerData.Instance.LocalData.GetInt("RateUs_Rated"));

		Sync(p => p.Stats["totalWins"] = 3);
		for (int i = 0; i < 6; i++) {
			EventPublisher.Instance.notifyEvent(GameEvent.CHALLENGE_MATCH_WON);
			RateUs.Instance.ShowRateApp();
		}
		Assert.False(dialog.activeSelf);
	}

	[Fact]
	public void ACompletedMissionShowsAToastThatOpensTheMissions()
	{
		Boot(p => p.Tutorial = 15);
		UIToast toast = GameObject.Find("UIToast").GetComponent<UIToast>();
		MissionDesc mission = GameDatabase.Instance.Missions[0];
		EventPublisher.Instance.notifyEvent(GameEvent.MISSION_COMPLETED, mission);
		Assert.True(toast.toastView.activeSelf);
		Assert.Equal(TextManager.GetText("TXT_toast_mission_title"), Text(toast.toastView, "txt_title"));
		Assert.StartsWith("Mission done: ", Text(toast.toastView, "txt_message"));

		// Tapped while it is in.
		Assert.True(TestGame.RunUntil(() => toast.toastView.GetComponent<Collider>().enabled));
		toast.SendMessage("OnToastImpression");
		Assert.Equal("Missions", UIManager.Instance.CurrentPanel);
		Assert.True(TestGame.RunUntil(() => !toast.toastView.activeSelf));
	}

	[Fact]
	public void TheMissionsTabCountsMissionsToRedeemOnlyAfterTheTutorial()
	{
		Boot();
		lock (Store.Sync)
			player.Missions["M_FIRST_WIN"] = 0;
		GameObject badge = null;
		foreach (int tutorial in new[] { 0, 15 }) {
			player.Tutorial = tutorial;
			Boot();
			badge = GameObject.Find("UIRoot/MenuBar/tab_missions/badge");
			Assert.Equal(tutorial != 0, badge.GetComponentInChildren<UISprite>().enabled);
		}
		Assert.Equal("1", Text(badge, "txt"));
	}
}
