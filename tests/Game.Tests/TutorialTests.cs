using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The main tutorial of a new player against the stand-in server, by taps through the scenes the start builds: the
/// hire in the market, the roster's tutor popup that starts the tutorial challenge, its fight with the combat tutorial,
/// the match and challenge results in the career screens; and the tutorial picked up there in a later session.
/// The career is opened as the main page's way in does (TournamentChallengesController.ShowTournamentList).
/// </summary>
[Collection("Headless")]
public class TutorialTests : GameTest
{
	static GameObject Screen(string path)
	{
		return UIManager.Find(path);
	}

	static bool IsPhase(TutorialPhase phase)
	{
		return PlayerData.Instance.Tutorial.mainTutorial.IsPhase(phase);
	}

	/// <summary>The market's tab, the tutorial's offer and the edit popup's confirm: the first boxer hired.</summary>
	static void Hire()
	{
		TestGame.Click(Screen("MenuBar/tab_market"), 10);
		LocalMarket market = MainMenu.GetInstance().market.GetComponent<LocalMarket>();
		CharacterBaseShopItem offer = null;
		Assert.True(TestGame.RunUntil(() => (offer = market.scrollView.GetComponentsInChildren<CharacterBaseShopItem>().FirstOrDefault(i => i.product != null && i.product.tutorial)) != null));
		Assert.True(IsPhase(TutorialPhase.Step4_ArrowMarket));
		TestGame.Tap(offer.btnBuy);
		Headless.Step();
		TestGame.Tap(market.boxerEditPopup.GetComponent<BoxerEditPopup>().btnConfirm);
		Assert.True(TestGame.RunUntil(() => IsPhase(TutorialPhase.Step7_PopupTutGym7)));
	}

	/// <summary>The fight scene once loaded, on the intro.</summary>
	static BoxingSimulation Fight()
	{
		BoxingSimulation sim = null;
		Assert.True(TestGame.RunUntil(() => (sim = (BoxingSimulation)Object.FindObjectOfType(typeof(BoxingSimulation))) != null && sim.Battle != null));
		return sim;
	}

	/// <summary>The HUD's skip button: the intro stopped, then in the round the rest played (confirmed); back to the menu.</summary>
	static void Skip(BoxingSimulation sim)
	{
		Assert.True(TestGame.RunUntil(() => sim.cameraMng.activeCamera == "CameraIntro" || sim.Logic.roundStarted));
		if (!sim.Logic.roundStarted) {
			TestGame.Tap(sim.hud.skipBtn);
			Assert.True(TestGame.RunUntil(() => sim.Logic.roundStarted));
		}
		TestGame.Tap(sim.hud.skipBtn);
		TestGame.Confirm();
		Assert.True(TestGame.RunUntil(() => sim == null && BootScene.FirstScreenShown));
	}

	/// <summary>The career as the main page's way in opens it: the tournament list, then its current tier's select button.</summary>
	static void OpenCareer()
	{
		UIManager.Find("main").GetComponent<TournamentChallengesController>().ShowTournamentList();
		GameObject tier = null;
		Assert.True(TestGame.RunUntil(() => (tier = Screen("main/Tournaments").GetComponentInChildren<UICenterOnChild>()?.centeredObject) != null));
		Headless.RunFrames(2);
		TestGame.Tap(tier.GetComponent<TournamentItem>().btnSelect);
	}

	/// <summary>
	/// The HUD's strategy bar (four buttons, each with its energy) as the fight HUD's own job builds it in the scene;
	/// made here only while the scene has none.
	/// </summary>
	static HUDStrategyBar StrategyBar(BoxingSimulation sim)
	{
		HUDStrategyBar bar = sim.hud.strategyBar.GetComponentsInChildren<HUDStrategyBar>(true).FirstOrDefault();
		if (bar != null)
			return bar;
		bar = sim.hud.strategyBar.AddComponent<HUDStrategyBar>();
		bar.sim = sim;
		HUD_StrategyButton[] b = new[] { "attack", "superAttack", "defense", "superDefense" }.Select(n => {
			GameObject button = BootScene.Child(sim.hud.strategyBar, n);
			HUDStrategyEnergy e = button.AddComponent<HUDStrategyEnergy>();
			e.energy = BootScene.Child(button, "energy").AddComponent<UISpriteSlice>();
			e.damage = BootScene.Child(button, "damage").AddComponent<UISpriteSlice>();
			button.AddComponent<BoxCollider>();
			return button.AddComponent<HUD_StrategyButton>();
		}).ToArray();
		(bar.attack, bar.superAttack, bar.defense, bar.superDefense) = (b[0], b[1], b[2], b[3]);
		return bar;
	}

	[Fact]
	public void ANewPlayerGoesFromTheHireThroughTheTutorialChallenge()
	{
		Player server = TestGame.BootPlayer(dataPath);
		Assert.DoesNotContain(Screen("TutorPanel").GetComponentsInChildren<TutorialArrow>(), a => a.transform.GetChild(0).gameObject.activeSelf);
		Hire();
		// The roster's tutor popup starts the tutorial challenge and loads its first match.
		GameObject tutor = Screen("main/TutorPopup");
		Assert.True(TestGame.RunUntil(() => tutor.activeSelf));
		TestGame.Click(tutor);
		BoxingSimulation sim = Fight();
		Assert.Equal("TUTORIAL_CHALLENGE", server.Challenges[0]["current"]);
		Assert.True(sim.Logic.tutorialMode);

		// The combat tutorial: each step's text closed with a press on it, the move it waits for held until the step
		// changes (a missed guard shows the step again); the round clock stands still until the last step.
		HUDStrategyBar bar = StrategyBar(sim);
		CombatTutorial combat = sim.boxingTutorial;
		HUD_StrategyButton[] moves = { null, null, null, bar.attack, bar.attack, null, bar.defense, bar.defense, bar.defense, null };
		List<string> texts = new List<string>();
		int closed = 0;
		Assert.True(TestGame.RunUntil(() => {
			int step = combat.GetCurrentStep();
			if (closed > 0 && moves[closed - 1] != null)
				moves[closed - 1].SendMessage("OnPress", step == closed);
			if (combat.tutorialDlg.activeSelf) {
				texts.Add(combat.tutorialDlg.GetComponentInChildren<UILabel>().text);
				Assert.Equal(0, sim.Logic.roundTime);
				combat.tutorialDlg.SendMessage("OnPress", true);
				closed = step;
			}
			return step < 0;
		}));
		Assert.Equal(Enumerable.Range(1, 10).Select(i => TextManager.GetText("TUTOR_COMBAT_STEP_" + i)), texts.Distinct());
		Assert.DoesNotContain(texts, t => t.StartsWith("TUTOR_"));
		Assert.True(sim.Logic.canAdvanceTime);
		Assert.True(sim.GetFighter(0).numAttacks == 0 && sim.Logic.roundStarted);
		Skip(sim);

		// The career: the first match's results, the match list, the second match (no combat tutorial now).
		OpenCareer();
		Assert.Equal("ChallengeMatchResults", UIManager.Instance.CurrentPanel);
		Assert.True(IsPhase(TutorialPhase.Step15_MatchResult));
		TestGame.Tap(Screen("main/ChallengeMatchResults").GetComponent<ChallengeMatchResultsController>().btnProceed);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeMatchList"));
		Headless.RunFrames(2);
		TestGame.Tap(Screen("main/ChallengeMatchList").GetComponentsInChildren<ChallengeMatchListItem>().First(m => m.btnFight.activeSelf).btnFight);
		sim = Fight();
		Assert.False(sim.Logic.tutorialMode);
		Skip(sim);
		OpenCareer();
		TestGame.Tap(Screen("main/ChallengeMatchResults").GetComponent<ChallengeMatchResultsController>().btnProceed);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeResults" && IsPhase(TutorialPhase.Step16_Reward)));

		// The reward redeemed: the tutorial's last step, back on the main page; from the next session on it is over.
		int coins = server.Coins;
		Challenge ch = ChallengeManager.Instance.GetRunningChallenge(CharacterManager.CurrentCharacter());
		Headless.RunFrames(2);
		TestGame.Tap(Screen("main/ChallengeResults").GetComponent<ChallengeResultsController>().btnRedeem);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "MainPage" || UIManager.Instance.CurrentPanel == "BoxerLevelUp"));
		if (UIManager.Instance.CurrentPanel == "BoxerLevelUp") {
			Headless.RunFrames(2);
			TestGame.Tap(Screen("main/BoxerLevelUp").GetComponent<BoxerLevelUp>().ibtnRedeem.gameObject);
			Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "MainPage"));
		}
		Assert.Equal("", server.Challenges[0]["current"]);
		Assert.Equal(coins + (ch.NumVictories == ch.NumMatches ? ch.Reward.coins : 0), server.Coins);
		Assert.Equal(server.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(2, server.Stats["totalMatchArena"]);
		Assert.Equal(0, Headless.ExceptionCount);
		TestGame.BootPlayer(dataPath);
		Assert.False(Tutorial.Instance.MainTutorial.IsRunning);
		Assert.True(PlayerData.Instance.Tutorial.Completed);
	}

	/// <summary>
	/// A player who hired the first boxer and left: the next session picks the tutorial up at CHOOSE_STAGE, and the
	/// career screens take it on (the standings' play, the arrowed challenge, its match list) to the fight with the
	/// combat tutorial.
	/// </summary>
	[Fact]
	public void TheNextSessionPicksTheTutorialUpInTheCareer()
	{
		Player server = TestGame.BootPlayer(dataPath);
		Hire();
		TestGame.BootPlayer(dataPath);
		Assert.True(IsPhase(TutorialPhase.CHOOSE_STAGE));
		OpenCareer();
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "TournamentView"));
		// The standings' play button (its listener is the career buttons' job).
		Screen("main/TournamentView").SendMessage("OnPlayMatch", (GameObject)null);
		ChallengeListItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = Screen("main/ChallengeList").GetComponentsInChildren<ChallengeListItem>().FirstOrDefault())?.Descriptor != null));
		int coins = server.Coins;
		TestGame.Tap(row.btnPlay);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeMatchList"));
		Assert.True(IsPhase(TutorialPhase.Step12_ArrowStartChallenge));
		Assert.Equal(row.Descriptor.ChallengeId, server.Challenges[0]["current"]);
		Assert.Equal(coins - row.Descriptor.Cost.coins, server.Coins);
		Headless.RunFrames(2);
		TestGame.Tap(Screen("main/ChallengeMatchList").GetComponentsInChildren<ChallengeMatchListItem>().First(m => m.btnFight.activeSelf).btnFight);
		BoxingSimulation sim = Fight();
		Assert.True(sim.Logic.tutorialMode);
		Assert.True(IsPhase(TutorialPhase.Step14_StartMatch));
		Assert.True(TestGame.RunUntil(() => sim.boxingTutorial.tutorialDlg.activeSelf));
		Assert.Equal(1, sim.boxingTutorial.GetCurrentStep());
		Assert.Equal(0, Headless.ExceptionCount);
	}
}
