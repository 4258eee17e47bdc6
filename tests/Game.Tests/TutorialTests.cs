using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The main tutorial of a new player against the stand-in server, by taps through the scenes the start builds: the
/// hire in the market, the roster's tutor popup that starts the tutorial challenge, its fight with the combat tutorial,
/// the match and challenge results in the career screens; and the tutorial picked up there in a later session.
/// </summary>
[Collection("Headless")]
public class TutorialTests : GameTest
{
	static bool IsPhase(TutorialPhase phase)
	{
		return PlayerData.Instance.Tutorial.mainTutorial.IsPhase(phase);
	}

	/// <summary>The market's tab, the tutorial's offer and the edit popup's confirm: the first boxer hired.</summary>
	static void Hire()
	{
		TestGame.Click(UIManager.Find("MenuBar/tab_market"), 10);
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

	/// <summary>The career from the main page (the fight tab): the tournament list, then its current tier's select button.</summary>
	static void OpenCareer()
	{
		TestGame.Click(UIManager.Find("MenuBar/tab_fight"), 1);
		TestGame.Click(UIManager.Find("main/MainPage/ibtn_career"));
		GameObject tier = null;
		Assert.True(TestGame.RunUntil(() => (tier = UIManager.Find("main/TournamentsList").GetComponentInChildren<UICenterOnChild>()?.centeredObject) != null));
		Headless.RunFrames(2);
		TestGame.Tap(tier.GetComponent<TournamentItem>().btnSelect);
	}

	[Fact]
	public void ANewPlayerGoesFromTheHireThroughTheTutorialChallenge()
	{
		Player server = TestGame.BootPlayer(dataPath);
		Assert.DoesNotContain(UIManager.Find("TutorPanel").GetComponentsInChildren<TutorialArrow>(), a => a.transform.GetChild(0).gameObject.activeSelf);
		Hire();
		// The roster's tutor popup starts the tutorial challenge and loads its first match.
		GameObject tutor = UIManager.Find("main/TutorPopup");
		Assert.True(TestGame.RunUntil(() => tutor.activeSelf));
		TestGame.Click(tutor);
		BoxingSimulation sim = Fight();
		Assert.Equal("TUTORIAL_CHALLENGE", server.Challenges[0]["current"]);
		Assert.True(sim.Logic.tutorialMode);

		// The combat tutorial: each step's text closed with a press on it, the move it waits for held until the step
		// changes (a missed guard shows the step again); the round clock stands still until the last step.
		HUDStrategyBar bar = sim.hud.GetStrategyBar();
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
		TestGame.Tap(UIManager.Find("main/ChallengeMatchResults").GetComponent<ChallengeMatchResultsController>().btnProceed);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeMatchList"));
		Headless.RunFrames(2);
		TestGame.Tap(UIManager.Find("main/ChallengeMatchList").GetComponentsInChildren<ChallengeMatchListItem>().First(m => m.btnFight.activeSelf).btnFight);
		sim = Fight();
		Assert.False(sim.Logic.tutorialMode);
		Skip(sim);
		OpenCareer();
		TestGame.Tap(UIManager.Find("main/ChallengeMatchResults").GetComponent<ChallengeMatchResultsController>().btnProceed);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeResults" && IsPhase(TutorialPhase.Step16_Reward)));

		// The reward redeemed: the tutorial's last step, back on the main page; from the next session on it is over.
		int coins = server.Coins;
		Challenge ch = ChallengeManager.Instance.GetRunningChallenge(CharacterManager.CurrentCharacter());
		Headless.RunFrames(2);
		TestGame.Tap(UIManager.Find("main/ChallengeResults").GetComponent<ChallengeResultsController>().btnRedeem);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "MainPage" || UIManager.Instance.CurrentPanel == "BoxerLevelUp"));
		if (UIManager.Instance.CurrentPanel == "BoxerLevelUp") {
			Headless.RunFrames(2);
			TestGame.Tap(UIManager.Find("main/BoxerLevelUp").GetComponent<BoxerLevelUp>().ibtnRedeem.gameObject);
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
		Headless.RunFrames(2);
		TestGame.Tap(UIManager.Find("main/TournamentView").GetComponent<TournamentView>().playMatch.gameObject);
		ChallengeListItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = UIManager.Find("main/ChallengeList").GetComponentsInChildren<ChallengeListItem>().FirstOrDefault())?.Descriptor != null));
		int coins = server.Coins;
		TestGame.Tap(row.btnPlay);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeMatchList"));
		Assert.True(IsPhase(TutorialPhase.Step12_ArrowStartChallenge));
		Assert.Equal(row.Descriptor.ChallengeId, server.Challenges[0]["current"]);
		Assert.Equal(coins - row.Descriptor.Cost.coins, server.Coins);
		Headless.RunFrames(2);
		TestGame.Tap(UIManager.Find("main/ChallengeMatchList").GetComponentsInChildren<ChallengeMatchListItem>().First(m => m.btnFight.activeSelf).btnFight);
		BoxingSimulation sim = Fight();
		Assert.True(sim.Logic.tutorialMode);
		Assert.True(IsPhase(TutorialPhase.Step14_StartMatch));
		Assert.True(TestGame.RunUntil(() => sim.boxingTutorial.tutorialDlg.activeSelf));
		Assert.Equal(1, sim.boxingTutorial.GetCurrentStep());
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>A player who has fought and has a mission done but none redeemed: the missions tab's tutor popup, then the arrow on the redeem button.</summary>
	[Fact]
	public void TheMissionsStepPutsItsArrowOnTheRedeemButton()
	{
		Player server = TestGame.BootPlayer(dataPath);
		server.Stats["totalRounds"] = 1;
		server.Missions["M_FIRST_WIN"] = 0;
		TestGame.HireBoxer();
		TestGame.BootPlayer(dataPath);
		Assert.True(IsPhase(TutorialPhase.FIRST_MISSION));
		TestGame.Click(UIManager.Find("MenuBar/tab_missions"), 2);
		GameObject tutor = UIManager.Find("main/TutorPopup"), arrow = UIManager.Find("TutorPanel/BetArrow");
		Assert.True(TestGame.RunUntil(() => tutor.activeSelf));
		TestGame.Click(tutor);
		Assert.True(TestGame.RunUntil(() => arrow.transform.Find("arrow").gameObject.activeSelf));
		Transform redeem = MainMenu.GetInstance().missions.GetComponent<MissionListView>().GetTopRedeemButton().transform;
		Assert.Equal(redeem.position, arrow.transform.position);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// Past the main tutorial, the fight tutorial's popup (started as the help's hint threshold starts it) points at the
	/// fight tab with its arrow; from there the career's button opens the tournament list, which closes the popup and its arrow.
	/// </summary>
	[Fact]
	public void TheFightTutorialLeadsToTheFightTab()
	{
		TestGame.BootPastTutorial(dataPath);
		Tutorial.Instance.SecondTutorial.GotoFight();
		GameObject popup = UIManager.Find("main/TutorGotoFight"), arrow = UIManager.Find("TutorPanel/FightArrow/arrow");
		Assert.True(TestGame.RunUntil(() => popup.activeSelf && arrow.activeSelf));
		Assert.Equal(TextManager.GetText("TUTOR_FIGHT_STEP_1"), popup.GetComponentInChildren<UILabel>().text);
		TestGame.Click(UIManager.Find("MenuBar/tab_fight"), 1);
		TestGame.Click(UIManager.Find("main/MainPage/ibtn_career"), 2);
		Assert.Equal("TournamentsList", UIManager.Instance.CurrentPanel);
		Assert.False(popup.activeSelf || arrow.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}
}
