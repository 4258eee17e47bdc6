// The fight scene, built with the game's classes: BoxingSimulation with its ring marks, the two
// BoxerGameController boxers (rig under BASE_Pugile with IK arm chains and gloves, Animation with
// the BoxerAttackConfig clips by name, RootMotionComputer, CharacterController, customisation), the
// intro's camera paths, the TV cameras, fader, flashes, crowd, speaker, event skin, combat tutorial
// and the HUD (bars, stats, items, flyers, recovery, events, skip button) under a UI root with its
// dialog, for the skip's confirmation.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static BootScene;

public static class FightScene
{
	static readonly string[] Punches = { "jab", "cross", "cross_b", "l_hook", "r_hook", "l_upper", "r_upper", "l_hook_b", "r_hook_b", "l_upper_b", "r_upper_b" };

	public static void Build()
	{
		GameObject scene = new GameObject("Fight");
		scene.SetActive(false);
		BoxingSimulation sim = scene.AddComponent<BoxingSimulation>();
		scene.AddComponent<AudioSource>();
		sim.crowd = scene.AddComponent<BoxingCrowdFx>();
		sim.ringFlashes = scene.AddComponent<SceneFlash>();
		sim.speaker = Child(scene, "Speaker").AddComponent<BoxingSpeaker>();
		sim.speaker.gameObject.AddComponent<AudioSource>();
		sim.speaker.counterClips = new AudioClip[10];
		sim.eventSkin = ScriptableObject.CreateInstance<HUDEventSkin>();
		foreach (string t in new[] { "playerCornerTransform", "playerCenterTransform", "playerCelebration", "adversaryCornerTransform", "adversaryCenterTransform", "adversaryCelebration", "ringCenter" })
			typeof(BoxingSimulation).GetField(t).SetValue(sim, Child(scene, "Ring/" + t).transform);

		BoxerAttackConfig config = AttackConfig();
		sim.player = Boxer(scene, "Player", config);
		sim.adversary = Boxer(scene, "Adversary", config);
		sim.player.boxerOpponent = sim.adversary;
		sim.adversary.boxerOpponent = sim.player;

		sim.cameraMng = Cameras(scene, sim);
		sim.intro = Intro(scene, sim);
		sim.boxingTutorial = Tutorial(scene, sim);
		Hud(scene, sim);
		scene.SetActive(true);
	}

	/// <summary>
	/// The combat tutorial and its dialog (a press on it closes the step). Steps 1-3 tell the fight and the
	/// third's close starts the round; then the player attacks (4, 5) and defends (7-9, the opponent attacking;
	/// a missed guard shows the step again), each step waiting for its move; past the last the round clock
	/// runs. The super moves (6, 10) are told, not waited for: their energy starts at 0 (Params) and needs 50
	/// to be used, more than the tutorial's few moves give while its clock stands still.
	/// </summary>
	static CombatTutorial Tutorial(GameObject scene, BoxingSimulation sim)
	{
		CombatTutorial t = Child(scene, "Tutorial").AddComponent<CombatTutorial>();
		// Enabled, so its Start (which resets the step) runs with the scene, not after the tutorial began.
		t.sim = sim;
		t.relPos = 0.2f;
		t.tutorialDlg = View(scene, "UIRoot/TutorialDialog");
		t.tutorialDlg.AddComponent<BoxCollider>();
		t.tutorialDlg.AddComponent<NotifyOnPress>();
		Label(t.tutorialDlg, "tutor/txt_tutor");
		string[] waits = { null, null, null, "WaitAttackPressed", "WaitAttackPressed", null, "WaitDefensePressed", "WaitDefensePressed", "WaitDefensePressed", null };
		t.actions = new List<CombatTutorial.TutorialAction>();
		for (int i = 0; i < waits.Length; i++) {
			CombatTutorial.TutorialAction step = new CombatTutorial.TutorialAction { text = "TUTOR_COMBAT_STEP_" + (i + 1), details = new GameObject[0], position = i < 3 ? CombatTutorial.TutorPos.Center : CombatTutorial.TutorPos.Top };
			if (waits[i] != null) {
				step.waitForUserInput = true;
				step.actionDelegate = new UnityEngine.Events.UnityEvent();
				step.actionDelegate.AddListener((UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), t, waits[i]));
			}
			t.actions.Add(step);
		}
		return t;
	}

	static BoxerGameController Boxer(GameObject scene, string name, BoxerAttackConfig config)
	{
		GameObject b = Child(scene, name);
		BoxerGameController c = b.AddComponent<BoxerGameController>();
		c.animConfig = config;
		GameObject rig = Child(b, "BASE_Pugile");
		Child(rig, "Hips/Spine/Spine1/Spine2/Neck/Head");
		Child(rig, "mixamo:mixamo");
		c.bodyNode = rig.transform.Find("Hips/Spine/Spine1/Spine2");
		c.leftShoulder = Arm(c.bodyNode.gameObject, "LeftShoulder");
		c.rightShoulder = Arm(c.bodyNode.gameObject, "RightShoulder");
		b.AddComponent<Mixamo.RootMotionComputer>().anim = b.AddComponent<Animation>();
		b.AddComponent<CharacterController>();
		b.AddComponent<AudioSource>();
		b.AddComponent<BoxerFx>();
		b.AddComponent<CharacterCustomization>().root = rig;
		return c;
	}

	/// <summary>The IK chain under the shoulder: arm, forearm, hand, then the glove's hitbox.</summary>
	static Transform Arm(GameObject spine, string shoulder)
	{
		GameObject s = Child(spine, shoulder);
		GameObject glove = Child(s, "Arm/ForeArm/Hand/Glove");
		glove.AddComponent<BoxCollider>().enabled = false;
		glove.AddComponent<GloveCollider>();
		return s.transform;
	}

	/// <summary>The clips by name (1 s each): moves, punches, guards and reactions.</summary>
	static BoxerAttackConfig AttackConfig()
	{
		BoxerAttackConfig config = ScriptableObject.CreateInstance<BoxerAttackConfig>();
		List<BoxerAnim> anims = new List<BoxerAnim>(), reactions = new List<BoxerAnim>();
		foreach (string n in "idle step_r step_l step_f step_b warmup intro".Split(' '))
			anims.Add(new BoxerAnim { clip = new AnimationClip(), animName = n, clampMode = WrapMode.Loop });
		foreach (string n in "winner loser".Split(' '))
			anims.Add(new BoxerAnim { clip = new AnimationClip(), animName = n });
		List<AttackAttributes> attacks = new List<AttackAttributes>();
		foreach (string p in Punches) {
			attacks.Add(new AttackAttributes { clip = new AnimationClip(), animName = p, leftSide = p == "jab" || p.StartsWith("l"), headTarget = !p.EndsWith("_b"), ikStartIN = 0.2f, ikEndIN = 0.5f, ikStartOUT = 0.7f, ikEndOUT = 0.9f });
			reactions.Add(new BoxerAnim { clip = new AnimationClip(), animName = p });
		}
		// A knocked-down boxer stays down: the fall holds its last pose while the code waits for its end time.
		foreach (string n in "ko_back ko_stomach getup_back getup_stomach".Split(' '))
			reactions.Add(new BoxerAnim { clip = new AnimationClip(), animName = n, clampMode = n.StartsWith("ko") ? WrapMode.ClampForever : WrapMode.Once });
		List<DefenseAnim> defenses = new List<DefenseAnim>();
		foreach (string n in "block block_low block_high block_bob_left block_bob_right dodge_left dodge_right".Split(' '))
			// Guards and dodges loop while the opponent's punch goes on (BoxerAnimator's DefenseState waits for its end).
			defenses.Add(new DefenseAnim { clip = new AnimationClip(), animName = n, layer = n == "block" ? 1 : 0, clampMode = WrapMode.Loop });
		foreach (var l in new (string, object)[] { ("listAnimations", anims), ("listAttacks", attacks), ("listDefenses", defenses), ("listReactions", reactions) })
			typeof(BoxerAttackConfig).GetField(l.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, l.Item2);
		return config;
	}

	/// <summary>The TV cameras (each a camera object with a child), the first the one GetCamera finds.</summary>
	static CameraManager Cameras(GameObject scene, BoxingSimulation sim)
	{
		CameraManager m = Child(scene, "Cameras").AddComponent<CameraManager>();
		foreach (string n in new[] { "CameraFarRound", "CameraIntro", "CameraCelebration" }) {
			FollowPosition cam = Child(m.gameObject, n).AddComponent<FollowPosition>();
			cam.target = sim.ringCenter;
			cam.targetCamera = Camera(cam.gameObject);
		}
		HIDCameraConfig config = ScriptableObject.CreateInstance<HIDCameraConfig>();
		typeof(HIDCameraConfig).GetField("cameraParams", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, new List<HIDCameraConfig.Params> { new HIDCameraConfig.Params { strategy = "", fov = 40, minDist = 20, minHeight = 5 } });
		config.weakShake.threshold = 1000;
		m.strategyCamera = Child(m.gameObject, "CameraStrategy").AddComponent<StrategyCamera>();
		m.strategyCamera.config = sim.cameraConfig = config;
		m.strategyCamera.mainTarget = sim.player.transform;
		m.strategyCamera.sparring = sim.adversary.transform;
		m.strategyCamera.targetCamera = m.strategyCamera.gameObject.AddComponent<Camera>();
		m.koCamera = Child(m.gameObject, "CameraKnockout").AddComponent<KnockoutCamera>();
		m.koCamera.targetCamera = Camera(m.koCamera.gameObject);
		m.koCamera.enabled = false;
		return m;
	}

	static Camera Camera(GameObject parent)
	{
		GameObject cam = Child(parent, "Camera");
		Child(cam, "Fx").SetActive(false);
		return cam.AddComponent<Camera>();
	}

	/// <summary>The fly-around, then the close-ups of the player and of the opponent.</summary>
	static BoxingIntro Intro(GameObject scene, BoxingSimulation sim)
	{
		BoxingIntro intro = Child(scene, "Intro").AddComponent<BoxingIntro>();
		intro.pathAnimatorIntro = Child(intro.gameObject, "FlyAround").AddComponent<CameraPathBezierAnimator>();
		intro.pathAnimatorClosePlayer = Child(intro.gameObject, "ClosePlayer").AddComponent<CameraPathBezierAnimator>();
		intro.pathAnimatorCloseOpponent = Child(intro.gameObject, "CloseOpponent").AddComponent<CameraPathBezierAnimator>();
		intro.pathAnimatorIntro.nextAnimation = intro.pathAnimatorClosePlayer;
		intro.pathAnimatorClosePlayer.nextAnimation = intro.pathAnimatorCloseOpponent;
		intro.scene = intro.gameManager = scene;
		intro.playerBoxer = sim.player.gameObject;
		intro.opponentBoxer = sim.adversary.gameObject;
		intro.playerRingEntryPoint = intro.playerCorner = sim.playerCornerTransform;
		intro.opponentRingEntryPoint = intro.opponentCorner = sim.adversaryCornerTransform;
		intro.cameraManager = sim.cameraMng;
		return intro;
	}

	static void Hud(GameObject scene, BoxingSimulation sim)
	{
		GameObject root = Child(scene, "UIRoot");
		root.tag = "UI_Root";
		UIManager ui = root.AddComponent<UIManager>();
		Child(root, "Camera").AddComponent<Camera>();
		sim.hudCamera = Child(root, "Camera").AddComponent<UICamera>();
		ui.Top_UI = Child(root, "Top_UI");
		View(ui.Top_UI, "BlackScreen").AddComponent<UIBlackScreen>();
		ui.dialog = Dialog(root, "dialogs/Dialog").gameObject;

		GameObject fader = Child(root, "Fader");
		fader.AddComponent<UIPanel>();
		sim.sceneFader = fader.AddComponent<SceneFader>();
		sim.sceneFader.widget = Child(fader, "black").AddComponent<UISprite>();
		sim.sceneFader.curve = new AnimationCurve { keys = new[] { new Keyframe { time = 0, value = 0 }, new Keyframe { time = 1, value = 1 } } };
		sim.sceneFader.fadeToClearTime = sim.sceneFader.fadeToBlackTime = 0.5f;

		GameObject h = Child(root, "HUD");
		HUDController hud = sim.hud = h.AddComponent<HUDController>();
		hud.skipBtn = Button(h, "ibtn_skip");
		Child(hud.skipBtn, "Background").AddComponent<UISprite>();
		hud.roundTimer = Label(h, "txt_timer");
		hud.roundDetail = Label(h, "txt_round");
		hud.strategyBar = StrategyBar(h, sim);
		hud.energybar = new GameObject[2];
		hud.statsbar = new GameObject[2];
		hud.items = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			GameObject bar = hud.energybar[i] = Child(h, "energy" + i);
			Label(bar, "txt_name");
			Child(bar, "img_focus");
			Head(bar, "face");
			HUDEnergyBar ko = Child(bar, "boxer_ko").AddComponent<HUDEnergyBar>();
			ko.hitSlider = Child(ko.gameObject, "slider").AddComponent<UIFilledSprite>();
			ko.damageSprite = Child(ko.gameObject, "damage").AddComponent<UISlicedSprite>();
			ko.valueText = Label(ko.gameObject, "txt_value");
			Child(ko.gameObject, "blink").AddComponent<TweenColor>().enabled = false;

			GameObject stats = hud.statsbar[i] = Child(h, "stats" + i);
			stats.AddComponent<HUDStats>();
			foreach (string s in CharacterAttributes.stats) {
				HUD_StatBar stat = Child(stats, s).AddComponent<HUD_StatBar>();
				stat.levelBar = Child(stat.gameObject, "img_orangeBG").AddComponent<UIFilledSprite>();
				stat.value = Label(stat.gameObject, "txt_" + s + "Value");
				Child(stat.gameObject, "white").AddComponent<TweenAlpha>().enabled = false;
			}
			hud.items[i] = EquipIcons(h, "items" + i);
		}
		hud.flyersGroup = Child(h, "Flyers");
		foreach (string f in new[] { "knockdown", "round", "knockout" }) {
			GameObject flyer = Child(hud.flyersGroup, f);
			Label(flyer, "txt_event");
			Label(flyer, "txt_detail");
		}
		hud.flyersGroup.transform.Find("knockdown").gameObject.AddComponent<HUDCountdown>().timer = Label(hud.flyersGroup, "knockdown/txt_timer");

		GameObject recovery = Child(h, "Recovery");
		hud.recoveryHUD = recovery.AddComponent<HUDRecovery>();
		hud.recoveryHUD.simulation = sim;
		hud.recoveryHUD.koRecoveryItem = Child(recovery, "item");
		StatBoostIcon energy = Child(hud.recoveryHUD.koRecoveryItem, "energy").AddComponent<StatBoostIcon>();
		energy.imgIcon = Child(energy.gameObject, "img_icon").AddComponent<UISprite>();
		energy.txtValue = Label(energy.gameObject, "txt_value");
		energy.fillSprite = Child(energy.gameObject, "fill").AddComponent<UIFilledSprite>();
		Child(hud.recoveryHUD.koRecoveryItem, "sponsored");
		ButtonSendMessageUpward use = Button(hud.recoveryHUD.koRecoveryItem, "ibtn_use").AddComponent<ButtonSendMessageUpward>();
		use.messageName = "OnUseKORecharge";
		use.include_sender = true;
		hud.recoveryHUD.txtCriticalKo = Label(recovery, "txt_critical").gameObject;
		Button(recovery, "btn_next").AddComponent<ButtonSendMessageUpward>().messageName = "OnNextRound";
		hud.recoveryHUD.offeredBy = Label(recovery, "txt_offered_by").gameObject;
		hud.recoveryHUD.offeredBy.SetActive(false);
		hud.recoveryHUD.playerKoBar = hud.energybar[0].transform.Find("boxer_ko");

		hud.events = Child(h, "Events").AddComponent<HUDBoxerEvents>();
		hud.events.sim = sim;
		hud.events.anchors = new[] { Child(hud.events.gameObject, "left").transform, Child(hud.events.gameObject, "right").transform };
		hud.events.popupPrefab = Popup(View(h, "prefabs"), "popup");
	}

	/// <summary>The strategy bar: its four buttons (attack, super attack, defense, super defense), each with its energy.</summary>
	static GameObject StrategyBar(GameObject h, BoxingSimulation sim)
	{
		GameObject go = Child(h, "StrategyBar");
		HUDStrategyBar bar = go.AddComponent<HUDStrategyBar>();
		bar.sim = sim;
		foreach (string n in new[] { "attack", "superAttack", "defense", "superDefense" }) {
			GameObject b = Child(go, "btn_" + n);
			b.AddComponent<BoxCollider>();
			HUD_StrategyButton button = b.AddComponent<HUD_StrategyButton>();
			button.spritePrefix = n;
			button.targetBG = Child(b, "bg").AddComponent<UISprite>();
			button.targetIcon = Child(b, "icon").AddComponent<UISprite>();
			HUDStrategyEnergy energy = b.AddComponent<HUDStrategyEnergy>();
			energy.energy = Child(b, "energy").AddComponent<UISpriteSlice>();
			energy.damage = Child(b, "damage").AddComponent<UISpriteSlice>();
			energy.readyText = Label(b, "txt_ready");
			typeof(HUDStrategyBar).GetField(n).SetValue(bar, button);
		}
		return go;
	}
}
