using System;
using System.Collections.Generic;
using BC_Json;
using BoxingRules;
using GameServer;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;
using J = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// Betting against the stand-in server, through the menu scene's betting screens: the set of matches,
/// the bet on a boxer, its match played by the rules, the gain paid by the quote, a new set after the wait.
/// </summary>
[Collection("Headless")]
public class BettingTests : GameTest
{
	Player server;

	public BettingTests()
	{
		server = TestGame.BootPlayer(dataPath);
	}

	static BettingManager Manager { get { return BettingManager.Instance; } }
	static BettingDetails Details { get { return UIManager.Find("main/BettingDetails").GetComponent<BettingDetails>(); } }

	static void Click(string path)
	{
		TestGame.Click(UIManager.Find(path), 10);
	}

	/// <summary>Closes the tutor texts the screens show, as the player does.</summary>
	static void CloseTutors()
	{
		GameObject popup = Tutorial.Instance.tutorPopup;
		for (int i = 0; i < 3; i++) {
			Headless.RunFrames(20);
			if (popup.activeSelf)
				TestGame.Click(popup, 10);
		}
	}

	/// <summary>
	/// The arena wins reach BETTING_UNLOCK_EVENT (the synced state of a player past the tutorials, with the
	/// market unlocked at fewer wins): the unlock popup shows and syncs the locks.
	/// </summary>
	void Unlock()
	{
		int wins = GameDatabase.Instance.Configuration.bettingUnlockVictories;
		server.Stats["totalArenaWins"] = server.Stats["totalMatchArena"] = wins;
		server.Tutorial = 3;
		server.Locks |= 1 << (int)GameFeature.MARKET;
		Assert.True(TestGame.Send(PlayerData.Instance.Syncronize()));
		Assert.Equal(wins, PlayerData.Instance.Stats.GetTotalArenaWins());
		PlayerData.Instance.CheckFeatureUnlocked();
		GameObject popup = ((GameEventsTrigger)UnityEngine.Object.FindObjectOfType(typeof(GameEventsTrigger))).tutorBettingUnlocked;
		MainMenu.GetInstance().CheckNextHint();
		Assert.True(TestGame.RunUntil(() => popup.activeSelf));
		TestGame.Click(popup, 10);
		Assert.True(TestGame.RunUntil(() => (server.Locks & 1) != 0));
	}

	/// <summary>
	/// From the main page's betting button: the bet button of the list's item (the first by default), the first boxer,
	/// the gauge raised to amount, fight; true once the server took the bet.
	/// </summary>
	bool Bet(int amount, int item = 0, bool watch = false)
	{
		Click("main/MainPage/ibtn_betting");
		CloseTutors();
		Click("main/Betting/ScrollView/Grid/Item" + item + "/ibtn_bet");
		CloseTutors();
		BettingDetails details = Details;
		TestGame.Click(details.btnBet1, 10);
		IntegerGauge gauge = details.betPopup.GetComponentInChildren<IntegerGauge>();
		while (gauge.Value < amount)
			TestGame.Click(gauge.btnUp, 10);
		int errors = Debug.ErrorCount;
		TestGame.Click(details.betPopup.transform.Find("ibtn_fight").gameObject, 10);
		Assert.True(TestGame.RunUntil(() => Manager.Activity != null || Debug.ErrorCount > errors));
		// The screen loads the fight scene a second later; unless watched, its match is played here instead (PlayMatch).
		if (!watch)
			details.CancelInvoke("LoadSimulation");
		return Manager.Activity != null;
	}

	/// <summary>
	/// The bet's match, played as the fight scene plays a skipped betting match (its boxers need the engine's
	/// assets, so the scene is not in the start): BattleLogic in betting mode on the activity's battle,
	/// simulated to the end, the results sent as BettingSetResults; then the menu scene loads again.
	/// </summary>
	static ChallengeMatchResults PlayMatch()
	{
		ChallengeBattle battle = Manager.CurrentChallenge.CurrentBattle;
		BoxingSimulation sim = TestGame.Simulation(battle);
		sim.Logic.bettingMode = true;
		sim.Logic.skipped = battle.results.skip2 = true;
		sim.ContinueMatchSimulation();
		BettingSetResults cmd = new BettingSetResults(op.Serialize(battle.results.ToJSON()));
		cmd.OnComplete += obj => Manager.OnBetResults(obj.Result, battle.results.skip2);
		cmd.Send();
		Assert.True(TestGame.RunUntil(() => Manager.Activity.seen));
		GameManager.Instance.UnloadLoadSimulation();
		Headless.RunFrames(5);
		Assert.True(TestGame.RunUntil(() => BootScene.FirstScreenShown));
		return battle.results;
	}

	/// <summary>
	/// Ten bets in a row by taps, each match watched in the fight scene to its end (its results reach the server) and
	/// collected; a new set by the quick skip once the three are played.
	/// </summary>
	[Fact]
	public void WatchedBettingFightsEndByThemselves()
	{
		server.Gems = 100;
		Unlock();
		for (int i = 0; i < 10; i++) {
			if (i % 3 == 0 && i > 0) {
				Click("main/MainPage/ibtn_betting");
				CloseTutors();
				Click("dialogs/QuickSkipDialog/Skip");
				Assert.True(TestGame.RunUntil(() => !Manager.AllBettingsCompleted));
				Click("MenuBar/tab_fight");
			}
			Assert.True(Bet(50, i % 3, true));
			BoxingSimulation sim = null;
			Assert.True(TestGame.RunUntil(() => (sim = (BoxingSimulation)UnityEngine.Object.FindObjectOfType(typeof(BoxingSimulation))) != null));
			// The fight reaches its end (match end, then exit) within 8000 frames (over four minutes of game time).
			Assert.True(Headless.RunUntil(() => !sim.canSkipMatch, 8000));
			Assert.True(TestGame.RunUntil(() => Manager.Activity.seen && BootScene.FirstScreenShown));
			Assert.Equal(Manager.Activity.winner, server.Bet["winner"]);
			Click("main/MainPage/ibtn_betting");
			Click("main/BettingResults/" + (Manager.Activity.gain > 0 ? "ibtn_redeem" : "ibtn_proceed"));
			Assert.True(TestGame.RunUntil(() => Manager.Activity == null));
			Click("MenuBar/tab_fight");
		}
		Assert.Equal(10, server.Stats["totalBetting"]);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>The set as the server keeps it.</summary>
	List<J> ServerMatches { get { return (List<J>)server.Betting["matches"]; } }

	[Fact]
	public void OpeningBettingShowsTheRunningBet()
	{
		Unlock();
		Assert.True(Bet(90));

		// A new session gets the running bet from the server; the button opens its details.
		Assert.True(TestGame.Boot(dataPath));
		Assert.Equal(90, Manager.Activity.bet);
		Assert.False(Manager.Activity.seen);
		Click("main/MainPage/ibtn_betting");
		Assert.Equal("BettingDetails", UIManager.Instance.CurrentPanel);
		Assert.Same(Manager.Betting.GetBetMatchById(Manager.Activity.matchId), Manager.selectedMatch);
		Assert.True(Details.currentBet.activeSelf);
		Assert.Equal("90", Details.currentBet.GetComponentInChildren<UILabel>().text);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void ListShowsTheSetWithTheFirstBetTutorial()
	{
		Unlock();
		Click("main/MainPage/ibtn_betting");
		Assert.Equal("Betting", UIManager.Instance.CurrentPanel);
		BettingMatch second = Manager.Betting.GetMatch(1);
		GameObject item1 = UIManager.Find("main/Betting/ScrollView/Grid/Item1");
		Assert.Equal(second.fighter1.Name, item1.transform.Find("fighter1/txt_name").GetComponent<UILabel>().text);
		Assert.Equal(StringUtils.FormatWithPrecision(second.quoteFighter2, 2), item1.transform.Find("fighter2/txt_quota").GetComponent<UILabel>().text);
		Assert.Equal(ServerMatches[1]["match_id"], second.matchId);
		// The first bet's tutorial: once its text is closed only the first match can be bet on.
		Assert.True(Manager.IsTutorialRunning);
		CloseTutors();
		Assert.False(item1.GetComponent<BettingListItem>().btnBet.GetComponent<UIImageButtonEx>().isEnabled);
		Click("main/Betting/ScrollView/Grid/Item0/ibtn_bet");
		Assert.Equal("BettingDetails", UIManager.Instance.CurrentPanel);
		Assert.Same(Manager.Betting.GetMatch(0), Manager.selectedMatch);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void BetOnABoxerPlaysTheMatchAndPaysByTheQuote()
	{
		Unlock();
		BettingMatch match = Manager.Betting.GetMatch(0);
		int coins = server.Coins;
		Assert.True(Bet(120));
		Assert.Equal(coins - 120, server.Coins);
		Assert.Equal(server.Coins, PlayerData.Instance.Credits.Coins);
		BetActivity bet = Manager.Activity;
		Assert.Equal(match.fighter1.id, bet.fighter);
		Assert.Equal(120, bet.bet);
		Assert.Equal(match.fighter2.Name, Manager.CurrentChallenge.CurrentBattle.fighter2.Name);

		ChallengeMatchResults r = PlayMatch();
		string winner = r.winner == 0 ? match.fighter1.id : match.fighter2.id;
		Assert.Equal(winner, bet.winner);
		Assert.Equal(winner == bet.fighter ? (int)(120 * match.quoteFighter1) : 0, bet.gain);
		Assert.True(bet.matchSkip);
		Assert.Equal(bet.gain, (int)server.Bet["gain"]);
		Assert.True(match.played);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void CollectingTheResultPaysTheGainAndEndsTheBet()
	{
		Unlock();
		Assert.True(Bet(200));
		PlayMatch();
		int gain = Manager.Activity.gain, coins = server.Coins;
		Click("main/MainPage/ibtn_betting");
		Assert.Equal("BettingResults", UIManager.Instance.CurrentPanel);
		Click("main/BettingResults/" + (gain > 0 ? "ibtn_redeem" : "ibtn_proceed"));
		Assert.True(TestGame.RunUntil(() => Manager.Activity == null));
		Assert.Equal(coins + gain, server.Coins);
		Assert.Equal(server.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(1, server.Stats["totalBetting"]);
		Assert.Equal(PlayerData.Instance.Stats[PlayerStats.Field.totalBettingWins], server.Stats["totalBettingWins"]);
		Assert.Null(server.Bet);
		Assert.True((bool)ServerMatches[0]["played"]);
		Assert.Equal("Betting", UIManager.Instance.CurrentPanel);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>A second tap on the results' button before the server answers collects nothing more.</summary>
	[Fact]
	public void ATwiceTappedResultIsCollectedOnce()
	{
		Unlock();
		Assert.True(Bet(200));
		PlayMatch();
		int gain = Manager.Activity.gain, coins = server.Coins;
		Click("main/MainPage/ibtn_betting");
		GameObject button = UIManager.Find("main/BettingResults/" + (gain > 0 ? "ibtn_redeem" : "ibtn_proceed"));
		TestGame.Tap(button);
		TestGame.Tap(button);
		Assert.True(TestGame.RunUntil(() => Manager.Activity == null));
		Headless.RunFrames(10);
		Assert.Equal(coins + gain, PlayerData.Instance.Credits.Coins);
		Assert.Equal(1, PlayerData.Instance.Stats[PlayerStats.Field.totalBetting]);
		Assert.Equal(1, server.Stats["totalBetting"]);
	}

	/// <summary>Every match of the server's set played, the last one at the given time.</summary>
	void AllPlayed(DateTime completed)
	{
		foreach (J m in ServerMatches)
			m["played"] = true;
		server.Betting["completed"] = Store.Time(completed);
		server.Betting["unlock_date"] = Store.Time(completed.AddHours(4));
		Assert.True(TestGame.Boot(dataPath));
	}

	[Fact]
	public void ANewSetComesOnceAllArePlayedAndTheWaitIsOver()
	{
		Unlock();
		AllPlayed(DateTime.UtcNow.AddHours(-5));
		string old = Manager.Betting.GetMatch(0).matchId;
		Click("main/MainPage/ibtn_betting");
		CloseTutors();
		Assert.True(TestGame.RunUntil(() => Manager.Betting.GetMatch(0).matchId != old));
		Assert.False(Manager.AllBettingsCompleted);
		Assert.Equal(ServerMatches[0]["match_id"], Manager.Betting.GetMatch(0).matchId);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void SkippingTheWaitCostsGemsByTheTimeLeft()
	{
		Unlock();
		AllPlayed(DateTime.UtcNow.AddHours(-2.5));
		int gems = server.Gems;
		Click("main/MainPage/ibtn_betting");
		CloseTutors();
		Assert.True(UIManager.Find("dialogs/QuickSkipDialog").activeSelf);
		string old = Manager.Betting.GetMatch(0).matchId;
		Click("dialogs/QuickSkipDialog/Skip");
		Assert.True(TestGame.RunUntil(() => Manager.Betting.GetMatch(0).matchId != old));
		// 1.5 hours of 4 are left: BETTING_UNLOCK_GEMS (5) x the table's 50% for 25-50% left, rounded up.
		Assert.Equal(gems - 3, server.Gems);
		Assert.Equal(server.Gems, PlayerData.Instance.Credits.Gems);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>The client still shows the coins the server no longer has: error 90, nothing staked.</summary>
	[Fact]
	public void ABetTheServerCantChargeStakesNothing()
	{
		int coins = server.Coins;
		Unlock();
		server.Coins = 100;
		Assert.False(Bet(120));
		Assert.Equal(100, server.Coins);
		Assert.Equal(coins, PlayerData.Instance.Credits.Coins);
		Assert.Null(server.Bet);
	}
}
