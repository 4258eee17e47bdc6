// A minigame's scene (MINI01 glove targets, MINI02 heavy bag), built in code with the game's classes that
// GameManager.LoadMinigame plays: the game controller of the scene's kind with its beat tracker and audio,
// the boxer (inactive: its 3D rig and animations are not built headless, so it never starts a punch), the
// cameras, and the HUD (timer, ranking bar, close button, the target spawner and the hit popups).
// The speed bag (MINI03, TargetBar) is not built.
using System.Collections.Generic;
using UnityEngine;
using static BootScene;

public static class MinigameScene
{
	public static void Build(string scene)
	{
		if (scene != "MINI01" && scene != "MINI02") {
			Debug.LogWarning("No scene " + scene + " in the start");
			return;
		}
		new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("HudCamera") { tag = "HudCamera" }.AddComponent<Camera>();
		GameObject game = new GameObject("MiniGame");
		game.AddComponent<AudioSource>().clip = new AudioClip();
		game.AddComponent<MinigameTracker>().bpm = 120;
		MiniGameController c = scene == "MINI01" ? game.AddComponent<MiniGame01Controller>() : game.AddComponent<MiniGame02Controller>();
		c.boxer = Child(game, "Boxer");
		c.boxer.SetActive(false);
		c.boxer.AddComponent<CharacterCustomization>();
		c.boxer.AddComponent<PlayerControl>();
		c.audioEvents = Child(game, "Audio").AddComponent<MiniAudioEvents>();
		c.audioEvents.gameObject.AddComponent<AudioSource>();

		c.gameHud = Child(game, "HUD");
		GameObject prefabs = View(game, "prefabs");
		HitTargetSpawner spawner = c.gameHud.AddComponent<HitTargetSpawner>();
		spawner.targetPrefab = Child(prefabs, "target");
		spawner.targetPrefab.AddComponent<BoxCollider>();
		Targets target = spawner.targetPrefab.AddComponent<Targets>();
		target.fillSprite = Child(spawner.targetPrefab, "fill").AddComponent<UIFilledSprite>();
		target.baseSprite = Child(spawner.targetPrefab, "base").AddComponent<UISprite>();
		c.gameHud.AddComponent<PopupSpawner>().popupPrefab = Label(prefabs, "popup").gameObject;
		c.gameHud.GetComponent<PopupSpawner>().popupPrefab.AddComponent<PopupText>();
		Mini_HUD hud = c.gameHud.AddComponent<Mini_HUD>();
		hud.timer = Label(c.gameHud, "txt_timer");
		hud.btnClose = Child(c.gameHud, "ibtn_close");
		hud.rankingBar = Child(c.gameHud, "RankingBar").AddComponent<HudRankingBar>();
		hud.rankingBar.sprite = Child(hud.rankingBar.gameObject, "bar").AddComponent<UISlicedSprite>();
		hud.rankingBar.rankLabel = Label(hud.rankingBar.gameObject, "txt_rank");
		hud.rankingBar.separator_normal = Child(hud.rankingBar.gameObject, "normal");
		hud.rankingBar.separator_good = Child(hud.rankingBar.gameObject, "good");
		hud.rankingBar.separator_perfect = Child(hud.rankingBar.gameObject, "perfect");
		foreach (GameObject s in new[] { hud.rankingBar.separator_normal, hud.rankingBar.separator_good, hud.rankingBar.separator_perfect })
			Child(s, "img").AddComponent<UISprite>();

		MiniGame01Controller gloves = c as MiniGame01Controller;
		if (gloves != null) {
			gloves.targets = new List<GloveTarget> { new GloveTarget { leftSide = true, punchType = "jab", animSpeed = 1 }, new GloveTarget { punchType = "cross", animSpeed = 1 } };
			gloves.rangeEnd = gloves.targets.Count;
			gloves.gloveLeft = Glove(game, "GloveLeft");
			gloves.gloveRight = Glove(game, "GloveRight");
		} else {
			GameObject bag = Child(game, "Bag");
			((MiniGame02Controller)c).boxingBag = bag;
			bag.AddComponent<BoxCollider>();
			bag.AddComponent<BoxingBag>().hitMarker = Child(bag, "marker").transform;
		}
	}

	static GameObject Glove(GameObject game, string name)
	{
		GameObject g = Child(game, name);
		g.AddComponent<AudioSource>();
		g.AddComponent<Animation>();
		Child(g, "glove/hook");
		Child(g, "glove").AddComponent<BoxCollider>();
		g.AddComponent<HitBlow>();
		return g;
	}
}
