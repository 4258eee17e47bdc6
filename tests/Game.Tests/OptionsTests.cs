using System;
using System.IO;
using System.Linq;
using GameServer;
using J = System.Collections.Generic.Dictionary<string, object>;
using UnityEngine;
using Xunit;

/// <summary>
/// Options, social and notifications against the stand-in server: the gym name, the Facebook sign-in,
/// invites and friends of two devices, the version panel, placements, feature unlocks, the rating prompt,
/// toasts and badges; dialogs and toasts are tapped through their buttons.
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
			TestGame.Sync(() => edit(player));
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
		Assert.Equal(ClientConfig.Instance.VERSION, Text(options, "VersionPanel/version"));
		Assert.Equal(ClientConfig.Instance.BUILD.ToString(), Text(options, "VersionPanel/build"));

		// Three characters are too few: refused before any request.
		nick.inputField.text = "abc";
		TestGame.Tap(nick.btnConfirm.gameObject);
		Assert.True(nick.txtError.gameObject.activeSelf);
		Assert.Equal("The name needs more than 3 characters.", nick.txtError.text);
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

	/// <summary>Boots the device, hires its first boxer and signs in with Facebook from the options; waits for the link.</summary>
	static Player SignIn(string path)
	{
		Player p = TestGame.BootPlayer(path);
		if (p.Boxers.Count == 0)
			TestGame.HireBoxer();
		FbLoginButton fb = ShowOptions().GetComponentInChildren<FbLoginButton>();
		TestGame.Tap(fb.gameObject);
		Assert.True(TestGame.RunUntil(() => p.FbUserId != null && PlayerData.Instance.Player.fbUserID == FacebookWrapper.CurrentUser));
		Assert.Equal(TextManager.GetText("TXT_fb_change"), fb.label.text);
		return p;
	}

	/// <summary>The friends tab's button (list or invite) and the screen it opens.</summary>
	static GameObject OpenFriends(string button)
	{
		GameObject.Find("UIRoot/MenuBar").GetComponent<MenuBar>().ActivateTab("tab_friends");
		Headless.RunFrames(1);
		TestGame.Click(MainMenu.GetInstance().friends.transform.Find(button + "/button").gameObject, 1);
		return UIManager.Find(button == "friendsList" ? "main/FriendsList" : "main/FriendsInvite");
	}

	/// <summary>The friends list shows the friend (gym name, score); its details button opens the friend's gym with their boxer.</summary>
	static void SeeFriendsGym(Player friend)
	{
		GameObject list = OpenFriends("friendsList");
		FriendListItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = list.GetComponentsInChildren<FriendListItem>().FirstOrDefault(r => r.gymName.text == friend.Name)) != null));
		Assert.Equal("User " + friend.FbUserId, row.fbName.text);
		Headless.Step();
		TestGame.Tap(row.btnDetails);
		FriendCharactersList gym = UIManager.Find("main/FriendGym").GetComponent<FriendCharactersList>();
		Assert.True(TestGame.RunUntil(() => gym.listAdapter != null && gym.listAdapter.Count == 1));
		Assert.Equal(friend.Boxers[0]["id"], gym.listAdapter[0].id);
	}

	[Fact]
	public void ADeviceInvitesAnotherThatLinksWithTheInviterAndBothSeeEachOther()
	{
		int errors = Debug.ErrorCount;
		// The other device (its Facebook identity first by name) and a third have run once; this one signs in and ticks
		// the other's row only.
		string id = "100000000000000";
		Directory.CreateDirectory(otherPath);
		File.WriteAllText(Path.Combine(otherPath, "facebook.txt"), id);
		Player invited = TestGame.BootPlayer(otherPath);
		invited.Tutorial = 15;
		TestGame.BootPlayer(thirdPath);
		Player inviter = SignIn(dataPath);
		Assert.Equal(FacebookWrapper.CurrentUser, inviter.FbUserId);
		Assert.Null(inviter.FriendId);
		GameObject invite = OpenFriends("friendsInvite");
		FacebookFriendsInviteController controller = invite.GetComponent<FacebookFriendsInviteController>();
		FriendsListInviteItemFb row = null;
		Assert.True(TestGame.RunUntil(() => (row = invite.GetComponentsInChildren<FriendsListInviteItemFb>().FirstOrDefault(r => r.multiSelectObject?.info.fbUserId == id)) != null));
		TestGame.Tap(controller.btnClear.gameObject);
		TestGame.Tap(row.transform.Find("ibtn_check").gameObject);
		TestGame.Tap(controller.btnInvite.gameObject);
		Assert.True(TestGame.RunUntil(() => !invite.activeSelf));
		Assert.Equal(new[] { id }, FacebookWrapper.FriendsCache.fbFriendsWithoutGame.Where(f => f.inviteSent).Select(f => f.fbUserId));

		// The invited device signs in: it reads the invitation, links with the inviter's user id and is due the install bonus.
		int coins = invited.Coins;
		SignIn(otherPath);
		Assert.Equal(inviter.Id.ToString(), invited.FriendId);
		Assert.Equal(inviter.Id.ToString(), PlayerData.Instance.Player.invitedByUser);
		UserReward install = RewardManager.Instance.FbReward;
		Assert.Equal(inviter.Id.ToString(), install.rewardUser);
		Assert.True(TestGame.RunUntil(() => FacebookWrapper.Instance.PendingRequests.Count == 0));
		// Redeemed as the install bonus popup's item does.
		Assert.True(TestGame.Send(RewardManager.Instance.RedeemReward(install)));
		Assert.Equal(coins + RewardManager.Instance.FriendInstallBonus.coins, invited.Coins);
		Assert.Equal(invited.Coins, PlayerData.Instance.Credits.Coins);
		SeeFriendsGym(inviter);

		// The inviter's next run: the friends bonus counts the invite, and the invited friend is in the list.
		TestGame.BootPlayer(dataPath);
		Assert.Equal(1, inviter.FriendBonusAdded);
		Assert.True(RewardManager.Instance.ShowFriendsChain);
		SeeFriendsGym(invited);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	/// <summary>A device signed in to a Facebook identity that no player holds: its first boot logs in with it and gets a new, named player.</summary>
	[Fact]
	public void AnUnknownFacebookIdentityGetsANamedPlayer()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		FB.LogInWithReadPermissions(new[] { "public_profile" }, null);
		Player p = TestGame.BootPlayer(dataPath);
		Assert.Equal(FacebookWrapper.CurrentUser, p.FbUserId);
		Assert.False(string.IsNullOrEmpty(p.Name));
		Assert.Equal(p.Name, PlayerData.Instance.Player.playerName);
		Assert.Equal(0, Headless.ExceptionCount);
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
		TestGame.Tap(dialog.transform.Find("ibtn_close").gameObject);
		Assert.True(closed);
		Assert.False(dialog.activeSelf);
		Assert.True(TestGame.RunUntil(() => !(bool)player.Placements[0]["active"]));

		Boot();
		Assert.False(Placements.ShowMainMenu(null));
	}

	[Fact]
	public void APlacementClosedByItsLinkGoesOnWithTheMenu()
	{
		Boot();
		lock (Store.Sync)
			player.Placements.Add(new J { ["contentId"] = "P1", ["name"] = Placements.MAIN_MENU_PLC, ["text"] = "New season!", ["link"] = "Open", ["active"] = true });
		Assert.True(TestGame.Send(Placements.Instance.RequestContents()));

		bool closed = false;
		Assert.True(Placements.ShowMainMenu(() => closed = true));
		GameObject dialog = UIManager.Find("dialogs/PlacementDialog");
		Headless.RunFrames(1);
		Assert.True(dialog.transform.Find("btn_link").gameObject.activeSelf);
		TestGame.Tap(dialog.transform.Find("btn_link").gameObject);
		Assert.True(closed);
		Assert.False(dialog.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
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
		TestGame.Tap(dialog.transform.Find("ibtn_rate").gameObject);
		Assert.False(dialog.activeSelf);
		Assert.Equal(1, PlayerData.Instance.LocalData.GetInt("RateUs_Rated"));

		TestGame.Sync(() => player.Stats["totalWins"] = 3);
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
		TestGame.Tap(toast.toastView);
		Assert.Equal("Missions", UIManager.Instance.CurrentPanel);
		Assert.True(TestGame.RunUntil(() => !toast.toastView.activeSelf));
	}

	[Fact]
	public void ABoxerWhoseInjuryEndsShowsAToast()
	{
		player = TestGame.BootPastTutorial(dataPath);
		lock (Store.Sync)
			player.Boxers[0]["injury"] = new J { ["severity"] = "minor", ["start"] = Store.Time(DateTime.UtcNow.AddMinutes(-10)), ["end"] = Store.Time(DateTime.UtcNow.AddSeconds(3)) };
		TestGame.BootPlayer(dataPath);
		Character boxer = CharacterManager.Instance.Characters.Get(0);
		Assert.True(boxer.Injured);
		UIToast toast = GameObject.Find("UIToast").GetComponent<UIToast>();
		Assert.True(TestGame.RunUntil(() => !boxer.Injured));

		Assert.True(toast.toastView.activeSelf);
		Assert.Equal(TextManager.GetText("TXT_toast_injury_title"), Text(toast.toastView, "txt_title"));
		Assert.Equal(TextManager.GetText("TXT_toast_injury_msg"), Text(toast.toastView, "txt_message"));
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
