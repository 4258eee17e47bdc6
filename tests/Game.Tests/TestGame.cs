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
	/// A new process: an empty scene and no managers (ServiceLocator keeps the Singletons for the
	/// process, and a second registration throws). Runs frames until the first screen is shown.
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
}
