using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as the start runs it: the stand-in server on a loopback port (one for the test run) and
/// the boot through GameManager, with PlayerPrefs in a folder of the test's own.
/// </summary>
static class TestGame
{
	static WebApplication server;

	public static string NewDataPath()
	{
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>
	/// A new process: an empty scene and no managers (ServiceLocator keeps the Singletons and
	/// EventPublisher its listeners for the process, and a second registration throws). Runs frames until the first screen is shown.
	/// A new data folder means a new device, which registers a new player.
	/// </summary>
	public static bool Boot(string dataPath)
	{
		if (server == null)
			server = ServerHost.Start("http://127.0.0.1:0");
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Headless.ResetAll();
		Type locator = typeof(PlayerData).Assembly.GetType("ServiceLocator");
		((IDictionary)locator.GetField("registry", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		((IDictionary)typeof(EventPublisher).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		BootScene.Build(server.Urls.First());
		Stopwatch clock = Stopwatch.StartNew();
		while (!BootScene.FirstScreenShown && clock.Elapsed.TotalSeconds < 30) {
			Headless.Step();
			Thread.Sleep(1);
		}
		Headless.RunFrames(30);
		return BootScene.FirstScreenShown;
	}

	/// <summary>
	/// Runs frames until the condition holds (server answers arrive on other threads), at most 30 s.
	/// </summary>
	public static bool RunUntil(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition() && clock.Elapsed.TotalSeconds < 30) {
			Headless.Step();
			Thread.Sleep(1);
		}
		return condition();
	}

	/// <summary>Boots the device of that folder; the player as the server keeps it.</summary>
	public static Player BootPlayer(string dataPath)
	{
		Assert.True(Boot(dataPath));
		return Store.Players[PlayerData.Instance.Player.userID];
	}

	/// <summary>Sends the request and runs frames until its answer was handled; false if it failed or none came.</summary>
	public static bool Send(AsyncCommand cmd)
	{
		bool done = false;
		cmd.OnComplete += c => done = true;
		cmd.Send();
		return RunUntil(() => done);
	}

	/// <summary>The gym synced from the server (/me/characters), as the boot syncs it, until it holds that many boxers.</summary>
	public static void SyncBoxers(int count)
	{
		CharacterManager.Instance.SynchronizeCharacters().Send();
		Assert.True(RunUntil(() => CharacterManager.Instance.Characters.Count == count));
	}

	/// <summary>
	/// The tutorial's first boxer hired as the market's edit popup hires it (/marketplace/base/buy), edit run
	/// on the server's state, then the gym synced; the hired boxer, not yet current.
	/// </summary>
	public static Character HireBoxer(Action edit = null)
	{
		ChallengeCommand hire = new ChallengeCommand(HttpVerb.Post, "/marketplace/base/buy");
		string[] args = { "character", "TUT_L1", "name", "Sam Stone", "alias", "Rock", "nation", "USA", "custom", "00000000-00000000-32-303030-000000-FFFFFF" };
		for (int i = 0; i < args.Length; i += 2)
			hire.SetArg(args[i], args[i + 1]);
		Assert.True(Send(hire));
		edit?.Invoke();
		SyncBoxers(1);
		return CharacterManager.Instance.Characters.Get(0);
	}

	/// <summary>A player past the tutorial (edit run on the server's state first) with the hired boxer, booted again.</summary>
	public static Player BootPastTutorial(string dataPath, Action<Player> edit = null)
	{
		Player player = BootPlayer(dataPath);
		player.Tutorial = 15;
		edit?.Invoke(player);
		HireBoxer();
		return BootPlayer(dataPath);
	}

	/// <summary>ChallengeListController: the list loaded, then the first challenge that matches bought and started.</summary>
	public static Challenge StartChallenge(Character boxer, Func<Challenge, bool> which)
	{
		ChallengeManager.Instance.LoadMatches(boxer);
		Assert.True(RunUntil(() => ChallengeManager.Instance.GetChallengesArray(boxer)?.Count > 0));
		Challenge ch = ChallengeManager.Instance.GetChallengesArray(boxer).First(which);
		GameActivities.BeginPurchase(ch.Cost, () => ChallengeManager.Instance.StartChallenge(ch));
		Assert.True(RunUntil(() => ChallengeManager.Instance.GetRunningChallenge(boxer) == ch));
		return ch;
	}

	/// <summary>The edit run on the server's state, then /me/data synced.</summary>
	public static void Sync(Action edit)
	{
		lock (Store.Sync)
			edit();
		Assert.True(Send(PlayerData.Instance.Syncronize()));
	}

	/// <summary>
	/// The fight scene's BoxingSimulation, its boxers in place before it wakes, and its BattleLogic set up on the
	/// battle as Play sets it up (the CombatRules tables); with crowd, the crowd's sound and effects as well.
	/// </summary>
	public static BoxingSimulation Simulation(ChallengeBattle battle, bool crowd = false)
	{
		GameObject go = new GameObject("BoxingSimulation");
		go.SetActive(false);
		BoxingSimulation sim = go.AddComponent<BoxingSimulation>();
		sim.player = new GameObject("player").AddComponent<BoxerGameController>();
		sim.adversary = new GameObject("adversary").AddComponent<BoxerGameController>();
		if (crowd) {
			go.AddComponent<AudioSource>();
			sim.crowd = go.AddComponent<BoxingCrowdFx>();
		}
		go.SetActive(true);
		sim.Logic.strategyAI.FromCSV(GameDatabase.Instance.LoadText("CombatRules/StrategyAI", ".txt"));
		sim.Logic.consts.FromCSV(GameDatabase.Instance.LoadText("CombatRules/Params", ".txt"));
		sim.Logic.Init(battle, battle.generator);
		return sim;
	}

	/// <summary>A tap on the button (its UIEventListener); as UICamera, only on a collider.</summary>
	public static void Tap(GameObject go)
	{
		Assert.True(go.GetComponent<Collider>() != null, go.name + " has no collider");
		UIEventListener.Get(go).onClick(go);
	}

	/// <summary>The button's OnClick message (as UICamera sends it, only to a collider), then that many frames.</summary>
	public static void Click(GameObject go, int frames = 0)
	{
		Assert.True(go.GetComponent<Collider>() != null, go.name + " has no collider");
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Headless.RunFrames(frames);
	}

	/// <summary>The stats (level and share of the next) that the stats panel under parent shows, and those the boxer holds.</summary>
	public static (string[], string[]) Stats(Transform parent, AbstractCharacter boxer)
	{
		return (CharacterAttributes.stats.Select(s => parent.Find("stats/" + s)).Select(s => s.GetComponent<CharacterStat>().value.text + " " + s.GetComponent<CharacterStat>().xpFill.fillAmount.ToString("0.00")).ToArray(),
			CharacterAttributes.stats.Select(s => boxer.GetStat(s).value + " " + boxer.GetStat(s).GetXpResidual().ToString("0.00")).ToArray());
	}

	/// <summary>A tap on the first option of the standard dialog (its contents are set up once it has started).</summary>
	public static void Confirm()
	{
		Headless.RunFrames(1);
		Tap(UIManager.Instance.dialog.GetComponent<UIDialog>().btn1);
	}
}

/// <summary>A test with devices of its own (data folders); at its end the engine is reset and the folders go.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = TestGame.NewDataPath(), otherPath = TestGame.NewDataPath(), thirdPath = TestGame.NewDataPath();

	public void Dispose()
	{
		Headless.ResetAll();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		foreach (string path in new[] { dataPath, otherPath, thirdPath })
			if (Directory.Exists(path))
				Directory.Delete(path, true);
	}
}
