using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// What every area of the menu scene goes through: the ways into the career, the options and the ranking,
/// the career's change-opponent popup without the gems for it (the not-enough-gems dialog) against the stand-in
/// server, and a text for every key the game's code names.
/// </summary>
[Collection("Headless")]
public class MenuTests : GameTest
{
	static void Click(string path)
	{
		TestGame.Click(UIManager.Find(path), 3);
	}

	[Fact]
	public void TheCareerOptionsAndRankingOpenFromTheirButtons()
	{
		TestGame.BootPlayer(dataPath);
		foreach (var (button, screen) in new[] { ("career", "TournamentsList"), ("options", "Options"), ("ranking", "Ranking") }) {
			Click("MenuBar/tab_market");
			Click("MenuBar/tab_fight");
			Assert.True(TestGame.RunUntil(() => BootScene.FirstScreenShown));
			Click("main/MainPage/ibtn_" + button);
			Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == screen));
		}
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// A running challenge's match list, reached from the fight tab: the change of opponent is offered for its gems;
	/// without them the not-enough-gems dialog goes to the credits shop and nothing is changed.
	/// </summary>
	[Fact]
	public void WithoutGemsTheChangeOfOpponentGoesToTheCreditsShop()
	{
		Player player = TestGame.BootPastTutorial(dataPath);
		Challenge ch = TestGame.StartChallenge(CharacterManager.CurrentCharacter(), c => c.QuickChangeCost.gems > 0);
		TestGame.Sync(() => player.Gems = 0);
		Click("MenuBar/tab_fight");
		Click("main/MainPage/ibtn_career");
		UIManager.Find("main/TournamentsList").SendMessage("OnTournamentSelected");
		Headless.RunFrames(2);
		GameObject matches = UIManager.Find("main/ChallengeMatchList");
		Assert.Equal(matches.name, UIManager.Instance.CurrentPanel);
		CompleteActivityDialog popup = UIManager.Find("dialogs/QuickActionDialog").GetComponent<CompleteActivityDialog>();
		Character opponent = ch.GetMatch(ch.NextMatch);

		// What the match row's change button sends (shown for a rematch: see ChallengesTests.ChangeOpponentReplacesARematch).
		matches.SendMessage("OnChangeOpponent");
		Headless.RunFrames(2);
		Assert.Equal(TextManager.GetText("HINT_CHANGEOPPONENT"), popup.dialogText.GetComponent<UILabel>().text);
		TestGame.Tap(popup.btnAction);
		Headless.RunFrames(2);
		Assert.Equal(TextManager.GetText("TXT_alert_no_bucks"), UIManager.Instance.dialog.GetComponent<UIDialog>().text.text);
		TestGame.Confirm();
		Headless.RunFrames(2);
		Assert.Equal("CreditsShop", UIManager.Instance.CurrentPanel);
		Assert.Same(opponent, ch.GetMatch(ch.NextMatch));
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>A hire with the gym full: the slot hint's option goes to the boxers, to pick the slot to buy.</summary>
	[Fact]
	public void AFullGymOffersToBuyASlot()
	{
		TestGame.BootPastTutorial(dataPath, p => p.GymSlots = 1);
		MainMenu.GetInstance().GoToMarket();
		LocalMarket market = MainMenu.GetInstance().market.GetComponent<LocalMarket>();
		CharacterBaseShopItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = market.scrollView.GetComponentsInChildren<CharacterBaseShopItem>().FirstOrDefault(i => i.product != null)) != null));
		TestGame.Tap(row.btnBuy);
		Headless.RunFrames(1);
		Assert.Equal(TextManager.GetText("HINT_BUY_SLOT"), UIManager.Instance.dialog.GetComponent<UIDialog>().text.text);
		TestGame.Confirm();
		Headless.RunFrames(2);
		Assert.Equal(MainMenu.GetInstance().boxers.name, UIManager.Instance.CurrentPanel);
		Assert.True(UIManager.Context.GetBool("BoxerSelFreeSlotMode"));
		Assert.False(market.boxerEditPopup.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// Each text key src names literally (the families of the texts, outside the configuration's keys) and each
	/// tutorial text has its line in the texts, as do the keys the tables give (toasts, trainings, missions...).
	/// </summary>
	[Fact]
	public void EveryTextKeyOfTheCodeHasAText()
	{
		new TextManager();
		string src = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(src, "src", "Game.csproj")))
			src = Path.GetDirectoryName(src);
		var keys = Directory.GetFiles(Path.Combine(src, "src"), "*.cs")
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"(?<!importer\[)""((TXT|HINT|HELP|TUTOR|HUD|ERR|WRN)_\w*[^_\W])""").Select(m => m.Groups[1].Value))
			.Concat(Enum.GetNames(typeof(TutorText)))
			.Concat(new[] { "TXT_toast_mission_title", "TXT_toast_training_title", "TUTOR_TRAIN_GYM", "CAT_TR_MINI", "MINI_SPEEDBAG", "CH_EASY", "M_FIRST_WIN" });
		Assert.DoesNotContain(keys.Distinct(), k => TextManager.GetText(k) == k);
		Assert.Equal("Bronze belt", TextManager.GetSubText("M_BRONZE_LIGHT", (int)LOCALIZABLE_FIELD.NAME));
	}
}
