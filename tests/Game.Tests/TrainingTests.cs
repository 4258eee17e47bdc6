using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// Timed trainings and minigames through their screens (the category list, the activity list, the
/// minigame scene and its results) against the stand-in server, with a boxer hired from the
/// catalogue as the tutorial does.
/// </summary>
[Collection("Headless")]
public class TrainingTests : GameTest
{
	Player stored;
	Character boxer;

	/// <summary>Boots, hires the tutorial's first boxer (edit run on the server's state) and picks the current one as the boot does.</summary>
	void BootWithBoxer(Action edit = null)
	{
		stored = TestGame.BootPlayer(dataPath);
		TestGame.HireBoxer(edit);
		CharacterManager.Instance.LoadSelection();
		boxer = CharacterManager.CurrentCharacter();
	}

	J ServerBoxer { get { return stored.Boxers.Single(); } }

	/// <summary>A task as the server keeps it, ending at end, then the trainings synced as the boot does.</summary>
	void SyncTask(string training, DateTime end)
	{
		stored.Trainings.Add(new J
		{
			["subActivity"] = training, ["cid"] = boxer.id, ["startDate"] = Store.Time(end.AddSeconds(-300)), ["endDate"] = Store.Time(end),
			["stats"] = new List<string> { "agility", "stamina" }, ["gains"] = new List<int> { 36, 36 }, ["boosts"] = new List<int> { 0, 0 },
		});
		Assert.True(TestGame.Send(TrainingManager.Instance.Syncronize()));
		Headless.Step();
	}

	/// <summary>The roster's training button: the category list of the current boxer.</summary>
	static BasicList Categories()
	{
		MainMenu.GetInstance().GoToBoxers();
		Headless.Step();
		MainMenu.GetInstance().boxers.SendMessage("OnCharacterTraining", null);
		Headless.RunFrames(3);
		return UIManager.Find("main/BoxerTraining").GetComponentInChildren<BasicList>();
	}

	static T Row<T>(BasicList list, Func<T, bool> match) where T : Component
	{
		return Enumerable.Range(0, list.Count).Select(i => list.GetItem(i).GetComponent<T>()).First(match);
	}

	/// <summary>A category's activity list, opened from the category list.</summary>
	static TrainingSubActivityItem Activity(string category, string id)
	{
		TestGame.Click(Row<TrainingActivityItem>(Categories(), i => i.activity.id == category).btnStart);
		Headless.RunFrames(3);
		return Row<TrainingSubActivityItem>(UIManager.Find("main/TrainingActivities").GetComponentInChildren<BasicList>(), i => i.subActivity.id == id);
	}

	[Fact]
	public void StartsATimedTraining()
	{
		BootWithBoxer();
		int coins = stored.Coins, energy = boxer.energy.value;
		TrainingSubActivityItem rope = Activity("CAT_TR_GYM", "LIGHT_ROPE");
		TestGame.Click(rope.btnStart);
		Assert.True(TestGame.RunUntil(() => boxer.HasRunningTraining()));

		J task = stored.Trainings.Single();
		Assert.Equal("LIGHT_ROPE", task["subActivity"]);
		Assert.Equal(coins - rope.subActivity.GetCost(boxer).coins, stored.Coins);
		Assert.Equal(stored.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(energy - rope.subActivity.GetEnergyCost(boxer), boxer.energy.value);
		Assert.Equal(boxer.energy.value, ServerBoxer["energy"]);
		Assert.Equal(boxer.energy.value.ToString(), UIManager.Find("TopBar/StatusBar/EnergyBar/txt_boxer_energy").GetComponent<UILabel>().text);
		TrainingTask running = TrainingManager.Instance.GetRunningTask(boxer, TrainingManager.Instance.FindActivity("CAT_TR_GYM"));
		Assert.Equal(new List<int>(running.gains.Values), task["gains"]);
		Assert.Equal(Store.Time(running.EndTime), task["endDate"]);
		Assert.Equal("BoxerTraining", UIManager.Instance.CurrentPanel);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void TheEnergyBarShowsTheRestoreTimerOnceATrainingSpendsEnergy()
	{
		BootWithBoxer();
		Assert.False(boxer.energy.restoring);
		TestGame.Click(Activity("CAT_TR_GYM", "LIGHT_ROPE").btnStart);
		Assert.True(TestGame.RunUntil(() => boxer.HasRunningTraining()));
		Headless.RunFrames(2);

		Assert.True(boxer.energy.restoring);
		Assert.True(UIManager.Find("TopBar/StatusBar/EnergyBar/timer").activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void CollectsAFinishedTraining()
	{
		BootWithBoxer();
		int agility = boxer.GetStat("agility").baseXp, level = boxer.GetTrainingLevel().baseXp;
		SyncTask("LIGHT_ROPE", DateTime.UtcNow.AddSeconds(-1));
		TrainingActivityItem row = Row<TrainingActivityItem>(Categories(), i => i.activity.id == "CAT_TR_GYM");
		Assert.True(row.IsCompleted);
		TestGame.Click(row.btnComplete);
		Assert.True(TestGame.RunUntil(() => TrainingManager.Instance.GetCompletedCount() == 0));

		Assert.Equal(agility + 36, boxer.GetStat("agility").baseXp);
		Assert.Equal(level + 72, boxer.GetTrainingLevel().baseXp);
		Assert.Empty(stored.Trainings);
		Assert.Equal(new[] { "agility", "attack", "defense", "stamina", "strength" }.Select(s => boxer.GetStat(s).baseXp), (List<int>)ServerBoxer["stats.xp"]);
		Assert.Equal(boxer.GetTrainingLevel().baseXp, ServerBoxer["training.xp"]);
		Assert.Equal(1, PlayerData.Instance.Stats["CAT_TR_GYM"]);
		// The gains fly to the top bar's stat bars.
		Headless.RunFrames(90);
		var (shown, held) = TestGame.Stats(UIManager.Find("TopBar/StatusBar").transform, boxer);
		Assert.Equal(held, shown);
		Assert.False(Row<TrainingActivityItem>(UIManager.Find("main/BoxerTraining").GetComponentInChildren<BasicList>(), i => i.activity.id == "CAT_TR_GYM").IsCompleted);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void QuickCompletesARunningTraining()
	{
		BootWithBoxer();
		SyncTask("LIGHT_ROPE", DateTime.UtcNow.AddSeconds(140));
		int gems = stored.Gems;
		TrainingActivityItem row = Row<TrainingActivityItem>(Categories(), i => i.activity.id == "CAT_TR_GYM");
		TestGame.Click(row.btnStart);
		Headless.Step();
		TestGame.Click(UIManager.Find("dialogs/CompleteActivity").GetComponent<CompleteActivityDialog>().btnAction);
		Assert.True(TestGame.RunUntil(() => row.IsCompleted));

		// Under half the time left: half the quick price of 2 gems.
		Assert.Equal(gems - 1, stored.Gems);
		Assert.Equal(stored.Gems, PlayerData.Instance.Credits.Gems);
		Assert.True(Store.Date(stored.Trainings.Single()["endDate"]) <= DateTime.UtcNow);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>The activity row's boost button opens the boost shop; its drink's buy button.</summary>
	[Fact]
	public void BuysATrainingBoostFromItsRow()
	{
		BootWithBoxer();
		TestGame.Tap(Activity("CAT_TR_GYM", "LIGHT_ROPE").btnBoost);
		ShopTrainingBoost drink = null;
		Assert.True(TestGame.RunUntil(() => (drink = UIManager.Find("main/BoostShop").GetComponentInChildren<ShopTrainingBoost>()) != null));
		Headless.Step();
		int coins = stored.Coins;
		TestGame.Tap(drink.btnBuy);

		Assert.True(TestGame.RunUntil(() => boxer.GetTrainingBoost("LIGHT_ROPE") != null));
		Assert.Equal(25, boxer.GetTrainingBoost("LIGHT_ROPE").GetBoost("attack"));
		// The drink's 100 coins, times the boost multiplier of the boxer's training level.
		int price = 100 * GameDatabase.Instance.TrainingMultipliers.GetBoostMultiplier(boxer.Weight, boxer.trainingLevel) / 100;
		Assert.Equal(coins - price, stored.Coins);
		Assert.Equal(stored.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(25, ((J)((J)ServerBoxer["training_boosts"])["LIGHT_ROPE"])["attack"]);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.CurrentPanel == "TrainingActivities"));
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void TheTrainingHintGoesToTheBoxers()
	{
		BootWithBoxer();
		Shorcuts.ShowTrainHint("Train first");
		Headless.Step();
		TestGame.Click(UIManager.Find("dialogs/TrainHint").GetComponent<UIDialog>().btn1);
		Headless.RunFrames(3);

		Assert.Equal(MainMenu.GetInstance().boxers.name, UIManager.Instance.CurrentPanel);
		Assert.True(UIManager.Context.GetBool("ShowTrainingArrow"));
		Assert.False(UIManager.Find("dialogs/TrainHint").activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>Too little energy: the training is refused with the not-enough-energy dialog, which offers the energy shop.</summary>
	[Fact]
	public void TooLittleEnergyShowsTheNotEnoughEnergyDialog()
	{
		BootWithBoxer(() => stored.Boxers[0]["energy"] = 0);
		TestGame.Click(Activity("CAT_TR_GYM", "LIGHT_ROPE").btnStart, 2);

		UIDialog dialog = UIManager.Find("dialogs/EnergyHint").GetComponent<UIDialog>();
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal(TextManager.GetText("TXT_alert_no_energy_multi"), dialog.text.text);
		Assert.Equal(TextManager.GetText("TXT_goto_energy"), dialog.btn1.GetComponent<UILabel>().text);
		Assert.False(boxer.HasRunningTraining());
		Assert.Empty(stored.Trainings);
		// Its option opens the energy shop.
		TestGame.Tap(dialog.btn1);
		Headless.RunFrames(2);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal("EnergyShop", UIManager.Instance.CurrentPanel);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>Starts a minigame from its row and runs until its scene plays it.</summary>
	MiniGameController StartMinigame(string id)
	{
		TestGame.Click(Activity("CAT_TR_MINI", id).btnStart);
		MiniGameController game = null;
		Assert.True(TestGame.RunUntil(() => (game = (MiniGameController)UnityEngine.Object.FindObjectOfType(typeof(MiniGameController))) != null && game.Config != null));
		return game;
	}

	J ServerMini(string id)
	{
		return (J)stored.Minigames.Single(m => (string)m["cid"] == boxer.id)[id];
	}

	/// <summary>Touches the target that shows, if one does.</summary>
	static void TouchTarget()
	{
		Targets target = (Targets)UnityEngine.Object.FindObjectOfType(typeof(Targets));
		if (target != null)
			target.SendMessage("OnPress", true);
	}

	/// <summary>Touches every target as it shows, until the time is over and the menu shows the results.</summary>
	static GameObject TouchTargetsUntilResults()
	{
		GameObject results = null;
		Assert.True(TestGame.RunUntil(() => {
			TouchTarget();
			results = UIManager.Instance != null ? UIManager.Find("main/MinigameResults") : null;
			return results != null && results.activeInHierarchy;
		}));
		Headless.Step();
		return results;
	}

	[Fact]
	public void PlaysAMinigameAndCollectsItsResults()
	{
		BootWithBoxer();
		int energy = boxer.energy.value, attack = boxer.GetStat("attack").baseXp;
		MiniGameController game = StartMinigame("LIGHT_MINI_TARGETS");
		TrainingActivity info = game.Config.gameInfo;
		Assert.Equal(energy - info.GetEnergyCost(boxer), boxer.energy.value);
		Assert.Equal(boxer.energy.value, ServerBoxer["energy"]);
		Assert.NotEqual(Store.Time(DateTime.MinValue), ServerMini(info.id)["started"]);

		GameObject results = TouchTargetsUntilResults();
		TestGame.Click(results.GetComponent<MinigameResults>().collectButton);
		Assert.True(TestGame.RunUntil(() => MiniGameManager.Instance.GetMiniStatus(info.id) != null));

		Assert.True(boxer.GetStat("attack").baseXp > attack);
		Assert.Equal(new[] { "agility", "attack", "defense", "stamina", "strength" }.Select(s => boxer.GetStat(s).baseXp), (List<int>)ServerBoxer["stats.xp"]);
		Assert.Equal(1, MiniGameManager.Instance.GetMiniStatus(info.id).counter);
		Assert.Equal(1, ServerMini(info.id)["counter"]);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>Collect tapped twice before the server's answer: the minigame's completion is sent and counted once.</summary>
	[Fact]
	public void CollectTappedTwiceCountsTheMinigameOnce()
	{
		BootWithBoxer();
		TrainingActivity info = StartMinigame("LIGHT_MINI_TARGETS").Config.gameInfo;
		GameObject results = TouchTargetsUntilResults();
		GameObject collect = results.GetComponent<MinigameResults>().collectButton;
		TestGame.Click(collect);
		TestGame.Click(collect);
		// A request sent after both taps is answered after whatever they sent.
		Assert.True(TestGame.Send(PlayerData.Instance.Syncronize()));

		Assert.Equal(1, MiniGameManager.Instance.GetMiniStatus(info.id).counter);
		Assert.Equal(1, ServerMini(info.id)["counter"]);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>While the targets are touched, the HUD's ranking bar grows to the width of the player's mean rank (to the pixel its flooring leaves).</summary>
	[Fact]
	public void TheRankingBarReachesTheWidthOfTheRank()
	{
		BootWithBoxer();
		StartMinigame("LIGHT_MINI_TARGETS");
		HudRankingBar bar = ((Mini_HUD)UnityEngine.Object.FindObjectOfType(typeof(Mini_HUD))).rankingBar;
		Assert.True(TestGame.RunUntil(() => {
			TouchTarget();
			return bar == null || bar.GetBarWidth() > 2 && Mathf.Abs(bar.sprite.transform.localScale.x - bar.GetBarWidth()) <= 1;
		}));
		Assert.True(bar != null);
	}

	[Fact]
	public void PlaysTheSpeedBagWithTapsAndHoldsAndCollectsItsResults()
	{
		BootWithBoxer();
		int agility = boxer.GetStat("agility").baseXp, defense = boxer.GetStat("defense").baseXp;
		UnityEngine.Random.seed = 15; // the bar draws taps or holds: a fixed run holds both
		Mini03_GameController game = (Mini03_GameController)StartMinigame("LIGHT_MINI_SPEEDBAG");
		GameObject bar = game.targetBar;
		Animation anim = game.boxer.GetComponent<Animation>();

		// As the engine's UICamera would: the bar's collider is pressed as the oldest target reaches the
		// hit area's middle, and released at once for a tap, or as its end gets there for a hold.
		int taps = 0, holds = 0;
		GameObject results = null;
		Action<bool> press = down => {
			bar.SendMessage("OnPress", down);
			if (!down)
				bar.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		};
		Assert.True(TestGame.RunUntil(() => {
			AbstractTarget t = bar == null ? null : bar.GetComponentsInChildren<AbstractTarget>().Where(a => a.CanReceiveTouch).OrderBy(a => a.transform.localPosition.x).FirstOrDefault();
			PushAndHoldTargets hold = t as PushAndHoldTargets;
			if (t != null && t.state == AbstractTarget.State.ACTIVATED && t.transform.localPosition.x <= 0) {
				press(true);
				if (hold == null) {
					press(false);
					taps++;
				}
			} else if (hold != null && t.state == AbstractTarget.State.PRESSED && t.transform.localPosition.x + hold.Length <= 0) {
				press(false);
				holds++;
			}
			results = UIManager.Instance != null ? UIManager.Find("main/MinigameResults") : null;
			return results != null && results.activeInHierarchy;
		}));
		Assert.True(taps > 0 && holds > 0);
		// Hits on time speed the boxer's speed-bag loop up to its top.
		Assert.Equal(1.75f, anim["Boxer@punching a speedbag - loop"].speed);
		Headless.Step();
		TestGame.Click(results.GetComponent<MinigameResults>().collectButton);
		Assert.True(TestGame.RunUntil(() => MiniGameManager.Instance.GetMiniStatus("LIGHT_MINI_SPEEDBAG") != null));
		// The gains fly to the top bar's stat bars, which count up to the new values.
		Headless.RunFrames(90);
		var (shown, held) = TestGame.Stats(UIManager.Find("TopBar/StatusBar").transform, boxer);
		Assert.Equal(held, shown);

		Assert.True(boxer.GetStat("agility").baseXp > agility && boxer.GetStat("defense").baseXp > defense);
		Assert.Equal(new[] { "agility", "attack", "defense", "stamina", "strength" }.Select(s => boxer.GetStat(s).baseXp), (List<int>)ServerBoxer["stats.xp"]);
		Assert.Equal(1, ServerMini("LIGHT_MINI_SPEEDBAG")["counter"]);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void SkipsAMinigameFromItsHud()
	{
		BootWithBoxer();
		MiniGameController game = StartMinigame("LIGHT_MINI_HEAVYBAG");
		Headless.Step();
		TestGame.Click(game.gameHud.GetComponent<Mini_HUD>().btnClose);
		Assert.True(TestGame.RunUntil(() => BootScene.FirstScreenShown));

		Assert.Equal(1, ServerMini("LIGHT_MINI_HEAVYBAG")["counter"]);
		Assert.Equal(1, MiniGameManager.Instance.GetMiniStatus("LIGHT_MINI_HEAVYBAG").counter);
		Assert.False(UIManager.Find("main/MinigameResults").activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void LocksAMinigameForItsWaitAfterItsPlays()
	{
		BootWithBoxer();
		for (int i = 0; i < 3; i++) {
			TestGame.Click(StartMinigame("LIGHT_MINI_HEAVYBAG").gameHud.GetComponent<Mini_HUD>().btnClose);
			Assert.True(TestGame.RunUntil(() => BootScene.FirstScreenShown));
		}

		Assert.True(MiniGameManager.Instance.GetMiniStatus("LIGHT_MINI_HEAVYBAG").IsLocked());
		DateTime next = Store.Date(ServerMini("LIGHT_MINI_HEAVYBAG")["nextAvailableDate"]);
		Assert.InRange((next - DateTime.UtcNow).TotalSeconds, 3590, 3600);
		// The fourth start asks to skip the wait instead.
		TestGame.Click(Activity("CAT_TR_MINI", "LIGHT_MINI_HEAVYBAG").btnStart);
		Assert.True(UIManager.Find("dialogs/QuickSkipDialog").activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void UnlocksALockedMinigameForGems()
	{
		BootWithBoxer();
		stored.Minigames.Add(new J { ["cid"] = boxer.id, ["LIGHT_MINI_TARGETS"] = new J { ["counter"] = 3, ["nextAvailableDate"] = Store.Time(DateTime.UtcNow.AddMinutes(29)), ["started"] = Store.Time(DateTime.UtcNow) } });
		Assert.True(TestGame.Send(MiniGameManager.Instance.Synchronize()));
		Headless.Step();
		int gems = stored.Gems;
		TestGame.Click(Activity("CAT_TR_MINI", "LIGHT_MINI_TARGETS").btnStart);
		Headless.Step();
		TestGame.Click(UIManager.Find("dialogs/QuickSkipDialog").GetComponent<QuickSkipDialog>().btnSkip);
		Assert.True(TestGame.RunUntil(() => !MiniGameManager.Instance.GetMiniStatus("LIGHT_MINI_TARGETS").IsLocked()));

		// Under half of the hour's wait left: half the quick price of 2 gems.
		Assert.True(TestGame.RunUntil(() => PlayerData.Instance.Credits.Gems == gems - 1));
		Assert.Equal(gems - 1, stored.Gems);
		Assert.Equal(0, ServerMini("LIGHT_MINI_TARGETS")["counter"]);
		Assert.Equal(0, MiniGameManager.Instance.GetMiniStatus("LIGHT_MINI_TARGETS").counter);
		Assert.Equal(0, Headless.ExceptionCount);
	}
}
