// A minigame's scene (MINI01 glove targets, MINI02 heavy bag, MINI03 speed bag), built in code with the
// game's classes that GameManager.LoadMinigame plays: the game controller of the scene's kind with its beat
// tracker and audio, the boxer (inactive for MINI01/02: its 3D rig and animations are not built headless,
// so it never starts a punch; active for MINI03, which plays its speed-bag loop by name), the cameras, and
// the HUD (timer, ranking bar, close button, the target spawner and the hit popups; for MINI03 the
// TargetBar whose tap and hold targets cross its hit area).
using System.Collections.Generic;
using UnityEngine;
using static BootScene;

public static class MinigameScene
{
	public static void Build(string scene)
	{
		if (scene != "MINI01" && scene != "MINI02" && scene != "MINI03") {
			Debug.LogWarning("No scene " + scene + " in the start");
			return;
		}
		new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("HudCamera") { tag = "HudCamera" }.AddComponent<Camera>();
		GameObject game = new GameObject("MiniGame");
		game.AddComponent<AudioSource>().clip = new AudioClip();
		game.AddComponent<MinigameTracker>().bpm = 120;
		MiniGameController c = scene == "MINI01" ? game.AddComponent<MiniGame01Controller>() : scene == "MINI02" ? game.AddComponent<MiniGame02Controller>() : game.AddComponent<Mini03_GameController>();
		c.boxer = Child(game, "Boxer");
		if (c is Mini03_GameController) {
			// The customisation looks into the fight scene's rig paths (head bone, model group; no meshes).
			Child(c.boxer, "Hips/Spine/Spine1/Spine2/Neck/Head");
			Child(c.boxer, "mixamo:mixamo");
			c.boxer.AddComponent<Animation>();
		} else {
			c.boxer.SetActive(false);
			c.boxer.AddComponent<PlayerControl>();
		}
		c.boxer.AddComponent<CharacterCustomization>();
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
		c.gameHud.AddComponent<PopupSpawner>().popupPrefab = Popup(prefabs, "popup");
		Mini_HUD hud = c.gameHud.AddComponent<Mini_HUD>();
		hud.timer = Label(c.gameHud, "txt_timer");
		hud.btnClose = Button(c.gameHud, "ibtn_close");
		hud.rankingBar = Child(c.gameHud, "RankingBar").AddComponent<HudRankingBar>();
		hud.rankingBar.sprite = Child(hud.rankingBar.gameObject, "bar").AddComponent<UISlicedSprite>();
		hud.rankingBar.sprite.transform.localScale = new Vector3(200f, 16f, 1f);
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
		} else if (c is MiniGame02Controller) {
			GameObject bag = Child(game, "Bag");
			((MiniGame02Controller)c).boxingBag = bag;
			bag.AddComponent<BoxCollider>();
			bag.AddComponent<BoxingBag>().hitMarker = Child(bag, "marker").transform;
		} else {
			Mini03_GameController speed = (Mini03_GameController)c;
			speed.speedbag = Child(game, "Speedbag");
			speed.targetBar = Child(c.gameHud, "TargetBar");
			speed.targetBar.AddComponent<BoxCollider>();
			Bar(speed.targetBar.AddComponent<TargetBar>(), prefabs);
		}
	}

	/// <summary>
	/// The bar the targets cross from right to left (a clip 800 wide), with the hit area (200 wide) centred
	/// on its middle and the templates of the tap and of the hold targets.
	/// </summary>
	static void Bar(TargetBar bar, GameObject prefabs)
	{
		bar.targetsWidget = Child(bar.gameObject, "targets");
		bar.targetsWidget.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 800, 100);
		bar.hitArea = Child(bar.gameObject, "hitArea");
		Child(bar.hitArea, "img").AddComponent<UISprite>().transform.localScale = new Vector3(200, 100, 1);
		bar.spawnPoint = Child(bar.gameObject, "spawnPoint");
		bar.spawnPoint.transform.localPosition = new Vector3(400, 0, 0);
		bar.direction = -1;
		bar.perfectHitAreaSize = 10;
		PushTarget push = Child(prefabs, "PushTarget").AddComponent<PushTarget>();
		push.pressButton = Child(push.gameObject, "button");
		Child(push.pressButton, "img").AddComponent<UISprite>().transform.localScale = new Vector3(80, 80, 1);
		push.imgCheck = Child(push.gameObject, "img_check");
		push.imgCheck.AddComponent<UISprite>();
		bar.hitTargetPrefab = push.gameObject;
		PushAndHoldTargets hold = Child(prefabs, "PushAndHoldTargets").AddComponent<PushAndHoldTargets>();
		hold.background = Child(hold.gameObject, "bg").AddComponent<UISlicedSprite>();
		hold.filled = Child(hold.gameObject, "fill").AddComponent<UIFilledSprite>();
		// The bar runs to the right of its position.
		hold.background.pivot = hold.filled.pivot = UIWidget.Pivot.Left;
		bar.hitAndPressPrefab = hold.gameObject;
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
