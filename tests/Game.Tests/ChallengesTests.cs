using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// Career challenges against the stand-in server: the main job through the menu scene's career screens, the
/// others driven as their screens drive ChallengeManager. The main job plays its matches in the start's
/// fight scene (skipped with the HUD's button); the others skip a BoxingSimulation holding the match's
/// battle, set up as Play sets up its rules, to the end (SkipSim). Either way its own results path
/// (CompleteChallengeMatch: ChallengeSetResults, ShowMatchResults, back to the menu) runs on frames.
/// </summary>
[Collection("Headless")]
public class ChallengesTests : GameTest
{
	Player player;

	/// <summary>
	/// A player past the tutorial with one LIGHT boxer of the given stats' and level's XP and wins: the second boot
	/// logs in and syncs it as the current boxer.
	/// </summary>
	Character Boot(int statXp, int levelXp = 0, int tutorial = 15, int wins = 0, params string[] items)
	{
		player = TestGame.BootPlayer(dataPath);
		lock (Store.Sync) {
			player.Tutorial = tutorial;
			player.Boxers.Add(new J {
				["id"] = "B1", ["name"] = "Rocky", ["alias"] = "R", ["weight"] = "LIGHT", ["nation"] = "USA", ["max_items_slot"] = 1,
				["genCode"] = "00000000-00000000-3C-5A3A1E-000100-FFFFFF",
				["energy"] = 100, ["level.xp"] = levelXp, ["training.xp"] = 7000, ["fight_items"] = items,
				["career"] = "totalWins totalLosses totalWinsKO totalLossesKO totalRounds totalCoins totalGems tournamentWins".Split(' ').ToDictionary(k => k, k => (object)(k == "tournamentWins" ? wins : 0)),
				["stats.name"] = new[] { "agility", "attack", "defense", "stamina", "strength" }, ["stats.xp"] = Enumerable.Repeat(statXp, 5).ToArray(),
			});
		}
		Assert.True(TestGame.Boot(dataPath));
		return CharacterManager.CurrentCharacter();
	}

	J ServerBoxer { get { return player.Boxers[0]; } }

	J ServerChallenge(Challenge ch)
	{
		return ((List<J>)player.Challenges[0]["challenges"]).First(c => (string)((J)c["data"])["challenge_id"] == ch.ChallengeId);
	}

	/// <summary>
	/// ChallengeMatchListController.OnMatchSelected, the fight skipped to its end, then the match results'
	/// Proceed (ChallengeManager.CompleteMatch). To lose it, the player's boxer starts with 1 HP.
	/// </summary>
	static void PlayMatch(Challenge ch, bool lose = false)
	{
		int completed = 0;
		ChallengeManager.Instance.OnMatchCompleted += c => completed++;
		ChallengeManager.Instance.StartMatch(ch, false);
		Assert.True(TestGame.RunUntil(() => ch.CurrentBattle != null));

		BoxingSimulation sim = TestGame.Simulation(ch.CurrentBattle, true);
		typeof(BoxingSimulation).GetField("_battle", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sim, ch.CurrentBattle);
		sim.Logic.interactiveSim = true;
		if (lose)
			sim.GetFighter(0).hp.Consume(sim.GetFighter(0).hp.current - 1);
		sim.SkipSim();
		// The results reach the server, and the fight's scene gives way to the menu.
		Assert.True(TestGame.RunUntil(() => sim == null && BootScene.FirstScreenShown));
		Assert.True(ch.HasCurrentBattleResults());

		ChallengeManager.Instance.CompleteMatch(ch);
		Assert.True(TestGame.RunUntil(() => completed == 1));
	}

	/// <summary>
	/// The way in to the career from the main page: the tournament list, its current tier's select, then
	/// (with no challenge running) the standings' play button. TournamentChallengesController picks the screen.
	/// </summary>
	static void OpenCareer()
	{
		GameObject list = UIManager.Find("main/TournamentsList");
		TestGame.Click(UIManager.Find("MenuBar/tab_fight"), 1);
		TestGame.Click(UIManager.Find("main/MainPage/ibtn_career"));
		Assert.True(TestGame.RunUntil(() => list.GetComponent<TournamentSelection>().grid.gameObject.activeSelf));
		Headless.RunFrames(2);
		list.SendMessage("OnTournamentSelected");
		if (UIManager.Instance.CurrentPanel == "TournamentView")
			TestGame.Tap(UIManager.Find("main/TournamentView").GetComponent<TournamentView>().playMatch.gameObject);
	}

	/// <summary>
	/// The match list's fight button (its hints, the tutor popup, closed with a tap) loads the fight scene; its
	/// simulation once the intro runs.
	/// </summary>
	static BoxingSimulation Fight(Challenge ch)
	{
		Headless.RunFrames(2);
		TestGame.Tap(UIManager.Find("main/ChallengeMatchList").GetComponentsInChildren<ChallengeMatchListItem>().First(m => m.btnFight.activeSelf).btnFight);
		GameObject tutor = UIManager.Find("main/TutorPopup");
		BoxingSimulation sim = null;
		Assert.True(TestGame.RunUntil(() => {
			if (tutor != null && tutor.activeSelf)
				TestGame.Click(tutor);
			return (sim = (BoxingSimulation)UnityEngine.Object.FindObjectOfType(typeof(BoxingSimulation))) != null && sim.Battle == ch.CurrentBattle && sim.cameraMng.activeCamera == "CameraIntro";
		}));
		return sim;
	}

	/// <summary>
	/// The fight's rules leave a strong boxer a small chance to lose, and the server picks the seeds: the
	/// prize is checked as the challenge went. Through the career screens: the opponents' loading, the list's
	/// row, the match list; each match (the fight skipped) comes back to the match results' Proceed, the last
	/// to the challenge results' redeem, then the level-up panel if any, and the boxers screen.
	/// </summary>
	[Fact]
	public void PickStartPlayAndCompleteAChallenge()
	{
		Character boxer = Boot(1400);
		int coins = PlayerData.Instance.Credits.Coins, energy = boxer.energy.value, xp = boxer.levelXp;
		OpenCareer();
		Assert.Equal("ChallengeLoading", UIManager.Instance.CurrentPanel);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeList"));
		ChallengeListItem[] rows = null;
		Assert.True(TestGame.RunUntil(() => (rows = UIManager.Find("main/ChallengeList").GetComponentsInChildren<ChallengeListItem>()).Length == 3 && rows.All(r => r.Descriptor != null)));
		ChallengeListItem row = rows.First(r => r.Descriptor.NumMatches == 2);
		Challenge ch = row.Descriptor;
		TestGame.Tap(row.btnPlay);
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == ch));
		Assert.Equal("ChallengeMatchList", UIManager.Instance.CurrentPanel);
		Assert.True(ch.Cost.coins > 0);
		Assert.Equal(coins - ch.Cost.coins, player.Coins);
		Assert.Equal(energy - ch.EnergyCost, boxer.energy.value);
		Assert.Equal(boxer.energy.value, ServerBoxer["energy"]);
		int prize = ch.Reward.coins;

		while (!ch.WasLastMatch()) {
			// The HUD's skip button stops the intro; in the round, confirmed, it plays the rest by the rules.
			BoxingSimulation sim = Fight(ch);
			TestGame.Tap(sim.hud.skipBtn);
			Headless.RunFrames(150);
			Assert.True(sim.Logic.roundStarted);
			TestGame.Tap(sim.hud.skipBtn);
			TestGame.Confirm();
			Assert.True(TestGame.RunUntil(() => sim == null && BootScene.FirstScreenShown));
			Assert.True(ch.NeedShowResults);
			OpenCareer();
			Assert.Equal("ChallengeMatchResults", UIManager.Instance.CurrentPanel);
			TestGame.Tap(UIManager.Find("main/ChallengeMatchResults").GetComponent<ChallengeMatchResultsController>().btnProceed);
			Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == (ch.WasLastMatch() ? "ChallengeResults" : "ChallengeMatchList")));
		}
		bool won = ch.is_won;
		J career = (J)ServerBoxer["career"];
		Assert.Equal(career["totalWins"], boxer.career.stats.totalWins);
		Assert.Equal(career["totalLosses"], boxer.career.stats.totalLosses);
		Assert.Equal(ch.NumResults, player.Stats["totalMatchArena"]);
		Assert.Equal(ch.NumResults, PlayerData.Instance.Stats[PlayerStats.Field.totalMatchArena]);

		Headless.RunFrames(2);
		TestGame.Tap(UIManager.Find("main/ChallengeResults").GetComponent<ChallengeResultsController>().btnRedeem);
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == null));
		Assert.Equal(coins - ch.Cost.coins + (won ? prize : 0), PlayerData.Instance.Credits.Coins);
		Assert.Equal(player.Coins, PlayerData.Instance.Credits.Coins);
		Assert.True(boxer.levelXp > xp || !won);
		Assert.Equal(ServerBoxer["level.xp"], boxer.levelXp);
		Assert.Equal(player.Scores["GLOBAL"], PlayerData.Instance.Scores.GetGlobalScore());
		Assert.Equal("", player.Challenges[0]["current"]);
		// It comes back with new opponents, locked for its recovery time.
		Assert.True(ch.IsLocked(ChallengeClient.Now));
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel != "ChallengeResults"));
		if (UIManager.Instance.CurrentPanel == "BoxerLevelUp") {
			Headless.RunFrames(2);
			TestGame.Tap(UIManager.Find("main/BoxerLevelUp").GetComponent<BoxerLevelUp>().ibtnRedeem.gameObject);
		}
		Assert.Equal("Boxers", UIManager.Instance.CurrentPanel);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// A boxer carrying two KO restores fights from the match list, its items on the HUD. It throws no punch
	/// until the strategy bar's attack is held. Drained at a round's end it is offered a KO restore: the
	/// item's use button restores its HP, the next time the recovery's next-round button goes on without it.
	/// </summary>
	[Fact]
	public void FightWithTheStrategyBarItemsAndKoRecovery()
	{
		Character boxer = Boot(1400, 0, 15, 0, "LIGHT_C_KORESTORE", "LIGHT_C_KORESTORE");
		Challenge ch = TestGame.StartChallenge(boxer, c => c.NumMatches == 1);
		OpenCareer();
		BoxingSimulation sim = Fight(ch);
		Assert.Equal(new[] { "c_korestore_small", "c_korestore_small" }, sim.hud.items[0].GetComponentsInChildren<ChallengeEquipIcon>(true).Where(i => i.gameObject.activeSelf).Select(i => i.icon.GetComponent<UISprite>().spriteName));
		TestGame.Tap(sim.hud.skipBtn);
		Assert.True(TestGame.RunUntil(() => sim.Logic.roundStarted));
		Fighter me = sim.GetFighter(0), other = sim.GetFighter(1);
		Headless.RunFrames(90);
		Assert.Equal(0, me.numAttacks);
		GameObject attack = sim.hud.GetStrategyBar().attack.gameObject;
		attack.SendMessage("OnPress", true);
		Assert.True(TestGame.RunUntil(() => me.numAttacks > 0 && other.hp.current < other.hp.max));
		attack.SendMessage("OnPress", false);

		HUDRecovery recovery = sim.hud.recoveryHUD;
		foreach (string button in new[] { "item/ibtn_use", "btn_next" }) {
			int round = sim.Logic.round;
			Assert.True(TestGame.RunUntil(() => !sim.Logic.roundStarted));
			me.hp.Consume(me.hp.current - me.hp.max / 5);
			Assert.True(TestGame.RunUntil(() => recovery.koRecoveryItem.activeSelf));
			int hp = me.hp.current, items = me.koRestoreItems.Count;
			TestGame.Click(recovery.transform.Find(button).gameObject);
			Assert.True(TestGame.RunUntil(() => sim.Logic.roundStarted));
			Assert.Equal(round + 1, sim.Logic.round);
			Assert.False(recovery.koRecoveryItem.activeSelf);
			Assert.Equal(button == "btn_next" ? items : items - 1, me.koRestoreItems.Count);
			Assert.Equal(button == "btn_next" ? hp : hp + me.hp.max * 30 / 100, me.hp.current);
		}
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// A boxer with no KO restore, drained at a round's end, is offered the sponsored one: its use button plays
	/// the stand-in's video, then restores the item's HP; the match's results (skipped to its end) say so to the server.
	/// </summary>
	[Fact]
	public void AVideoGivesTheFreeKoRestore()
	{
		Character boxer = Boot(1400);
		Challenge ch = TestGame.StartChallenge(boxer, c => c.NumMatches == 1);
		OpenCareer();
		BoxingSimulation sim = Fight(ch);
		TestGame.Tap(sim.hud.skipBtn);
		Assert.True(TestGame.RunUntil(() => sim.Logic.roundStarted));
		Fighter me = sim.GetFighter(0);
		Assert.True(TestGame.RunUntil(() => !sim.Logic.roundStarted));
		me.hp.Consume(me.hp.current - me.hp.max / 5);
		HUDRecovery recovery = sim.hud.recoveryHUD;
		Assert.True(TestGame.RunUntil(() => recovery.koRecoveryItem.activeSelf));
		Assert.True(recovery.koRecoveryItem.transform.Find("sponsored").gameObject.activeSelf);
		int hp = me.hp.current;
		TestGame.Click(recovery.transform.Find("item/ibtn_use").gameObject);
		Assert.True(TestGame.RunUntil(() => recovery.offeredBy.activeSelf));
		Assert.True(TestGame.RunUntil(() => sim.Logic.roundStarted));
		Assert.Equal(hp + me.hp.max * 20 / 100, me.hp.current);
		Assert.False(recovery.offeredBy.activeSelf);
		Assert.False(AdsManager.CanShowTag(AdsManager.TAG_KORECOVERY));

		TestGame.Tap(sim.hud.skipBtn);
		TestGame.Confirm();
		Assert.True(TestGame.RunUntil(() => sim == null && BootScene.FirstScreenShown));
		Assert.True(((System.Text.Json.JsonElement)((List<object>)ServerChallenge(ch)["results"])[0]).GetProperty("useSponsored").GetBoolean());
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>The first lost match ends a challenge of three, without the prize.</summary>
	[Fact]
	public void LostMatchEndsTheChallengeWithoutThePrize()
	{
		Character boxer = Boot(0, 3200);
		int coins = PlayerData.Instance.Credits.Coins;
		Challenge ch = TestGame.StartChallenge(boxer, c => c.NumMatches == 3);
		while (!ch.WasLastMatch())
			PlayMatch(ch, true);
		Assert.True(ch.is_lost && !ch.is_won);
		Assert.Equal(1, ch.NextMatch);
		Assert.Equal(1, ((J)ServerBoxer["career"])["totalLosses"]);
		ChallengeManager.Instance.CompleteChallenge(ch);
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == null));
		Assert.Equal(coins - ch.Cost.coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(player.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(1, boxer.career.stats.totalLosses);
	}

	/// <summary>A boxer whose wins reach the first belt's victories earns it at the end of its challenge, with its extra item slot.</summary>
	[Fact]
	public void WinsReachingTheBeltsVictoriesEarnIt()
	{
		Character boxer = Boot(1400, 0, 15, 3);
		Challenge ch = TestGame.StartChallenge(boxer, c => c.NumMatches == 1);
		PlayMatch(ch);
		ChallengeManager.Instance.CompleteChallenge(ch);
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == null));
		Assert.True(boxer.career.belts.HasBelt("BELT_BRONZE"));
		Assert.Equal(new object[] { "BELT_BRONZE" }, ((J)ServerBoxer["career"])["belts"]);
		Assert.Equal(2, boxer.ItemSlots);
		Assert.Equal(boxer.ItemSlots, ServerBoxer["max_items_slot"]);
		Assert.Equal(1, PlayerData.Instance.Stats[PlayerStats.Field.totalBelts]);
		Assert.Equal(1, player.Stats["totalBelts"]);
	}

	/// <summary>A fight item serves one match: gone after it, on the server too (the next boot syncs the boxer without it).</summary>
	[Fact]
	public void AFightItemIsGoneAfterItsMatch()
	{
		Character boxer = Boot(1400, 0, 15, 0, "LIGHT_C_KORESTORE");
		PlayMatch(TestGame.StartChallenge(boxer, c => c.NumMatches == 2));
		Assert.Empty(boxer.items);
		Assert.True(TestGame.Boot(dataPath));
		Assert.Empty(CharacterManager.CurrentCharacter().items);
	}

	/// <summary>BoxerSelection.TutorGotoFight: the tutorial challenge, free, its first match under way.</summary>
	[Fact]
	public void TutorialChallengeStartsItsFirstMatch()
	{
		Character boxer = Boot(50, 0, 0);
		int coins = PlayerData.Instance.Credits.Coins, energy = boxer.energy.value;
		ChallengeManager.Instance.StartTutorialChallenge();
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer)?.CurrentBattle != null));
		Challenge ch = ChallengeManager.Instance.GetRunningChallenge(boxer);
		Assert.Equal("TUTORIAL_CHALLENGE", ch.ChallengeId);
		Assert.Equal(2, ch.NumMatches);
		Assert.Equal("TUT_L1", ch.CurrentOpponent.Name);
		Assert.Equal("TUTORIAL_CHALLENGE", player.Challenges[0]["current"]);
		Assert.Equal(coins, player.Coins);
		Assert.Equal(energy, ServerBoxer["energy"]);
	}

	/// <summary>The match list's free item slot ("buy fight item") opens the fight items' categories; the KO category's row, its item's buy button.</summary>
	[Fact]
	public void BuysAFightItemFromTheMatchList()
	{
		Character boxer = Boot(600);
		TestGame.StartChallenge(boxer, c => c.NumMatches == 2);
		UIManager.ShowView(UIManager.Find("main/ChallengeMatchList"), UIManager.OpenMode.Panel);
		ChallengeMatchListItem match = null;
		Assert.True(TestGame.RunUntil(() => (match = UIManager.Find("main/ChallengeMatchList").GetComponentsInChildren<ChallengeMatchListItem>().FirstOrDefault(m => m.btnFight.activeSelf)) != null));
		TestGame.Click(match.playerItems.transform.Find("buttons").gameObject, 2);
		ShopCategoryItem category = UIManager.Find("main/ShopCategories").GetComponentsInChildren<ShopCategoryItem>().First(c => c.category.id == "ICC_KO");
		TestGame.Tap(category.btnSelect);
		ShopBaseItem item = null;
		Assert.True(TestGame.RunUntil(() => (item = UIManager.Find("main/ShopProducts").GetComponentsInChildren<ShopBaseItem>().FirstOrDefault(i => i.product.ID == "LIGHT_C_KORESTORE")) != null));
		Headless.Step();
		int coins = player.Coins, price = item.product.price.coins;
		TestGame.Tap(item.btnBuy);

		Assert.True(TestGame.RunUntil(() => boxer.items.Count == 1));
		Assert.Equal("LIGHT_C_KORESTORE", boxer.items[0]);
		Assert.True(price > 0);
		Assert.Equal(coins - price, player.Coins);
		Assert.Equal(player.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal("LIGHT_C_KORESTORE", Assert.Single((List<object>)ServerBoxer["fight_items"]));
		Assert.Equal(1, PlayerData.Instance.Stats[PlayerStats.Field.totalEquipFight]);
		// The bought consumable goes back past the categories, to the match list.
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "ChallengeMatchList"));
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// A lost challenge comes back with the opponent who won as a rematch: started again (its lock bought off),
	/// the match list's change button opens the quick-action dialog, whose action buys a new opponent.
	/// </summary>
	[Fact]
	public void ChangeOpponentReplacesARematch()
	{
		Character boxer = Boot(0, 3200);
		Challenge ch = TestGame.StartChallenge(boxer, c => c.NumMatches == 1);
		string winner = ((List<string>)ServerChallenge(ch)["fights"])[0];
		PlayMatch(ch, true);
		Assert.True(ch.is_lost);
		ChallengeManager.Instance.CompleteChallenge(ch);
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == null));
		Assert.Equal(winner, ((List<string>)ServerChallenge(ch)["fights"])[0]);
		GameActivities.BeginPurchase(ch.QuickCost, () => ChallengeManager.Instance.QuickUnlock(ch, 50, ChallengeClient.Now));
		Assert.True(TestGame.RunUntil(() => !ch.IsLocked(ChallengeClient.Now)));
		GameActivities.BeginPurchase(ch.Cost, () => ChallengeManager.Instance.StartChallenge(ch));
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == ch));
		Assert.True(ch.IsRematch(0));

		OpenCareer();
		GameObject list = UIManager.Find("main/ChallengeMatchList"), tutor = UIManager.Find("main/TutorPopup");
		GameObject change = null;
		Assert.True(TestGame.RunUntil(() => {
			if (tutor.activeSelf)
				TestGame.Click(tutor);
			return (change = list.GetComponentInChildren<ChallengeMatchListItem>()?.transform.Find("ibtn_change").gameObject) != null && change.activeSelf && !tutor.activeSelf;
		}));
		Character old = ch.NextOpponent;
		int gems = player.Gems;
		TestGame.Click(change, 1);
		Assert.True(UIManager.Find("dialogs/QuickActionDialog").activeSelf);
		TestGame.Tap(UIManager.Find("dialogs/QuickActionDialog").GetComponent<CompleteActivityDialog>().btnAction);
		Assert.True(TestGame.RunUntil(() => ch.NextOpponent != old));
		Assert.True(ch.QuickChangeCost.gems > 0);
		Assert.Equal(gems - ch.QuickChangeCost.gems, player.Gems);
		Assert.Equal(player.Gems, PlayerData.Instance.Credits.Gems);
		Assert.Contains("\"" + ch.NextOpponent.id + "\"", ((List<string>)ServerChallenge(ch)["fights"])[0]);
		Assert.NotEqual(winner, ((List<string>)ServerChallenge(ch)["fights"])[0]);
		Assert.False(ch.IsRematch(0));
		Assert.False(change.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>QuickSkipChallenge.OnSkip on a challenge the server locked: gems for the lock's end.</summary>
	[Fact]
	public void QuickUnlockOpensALockedChallenge()
	{
		Character boxer = Boot(600);
		ChallengeManager.Instance.LoadMatches(boxer);
		Assert.True(TestGame.RunUntil(() => ChallengeManager.Instance.GetChallengesArray(boxer)?.Count > 0));
		lock (Store.Sync) {
			J c = ((List<J>)player.Challenges[0]["challenges"])[0];
			c["unlock_start"] = Store.Time(DateTime.UtcNow.AddHours(-1));
			c["unlock_date"] = Store.Time(DateTime.UtcNow.AddHours(1));
		}
		ChallengeManager.Instance.ResetState();
		Assert.True(TestGame.Send(ChallengeManager.Instance.Syncronize()));
		Assert.True(ChallengeManager.Instance.GetChallengesArray(boxer)?.Count > 0);
		Challenge ch = ChallengeManager.Instance.GetChallengesArray(boxer)[0];
		Assert.True(ch.IsLocked(ChallengeClient.Now));
		int gems = player.Gems;
		GameActivities.BeginPurchase(ch.QuickCost, () => ChallengeManager.Instance.QuickUnlock(ch, 50, ChallengeClient.Now));
		Assert.True(TestGame.RunUntil(() => !ch.IsLocked(ChallengeClient.Now)));
		Assert.Equal(gems - ch.QuickCost.gems, PlayerData.Instance.Credits.Gems);
		Assert.Equal(player.Gems, PlayerData.Instance.Credits.Gems);
		Assert.False(ServerChallenge(ch).ContainsKey("unlock_date"));
	}
}
