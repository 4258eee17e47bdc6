// The program's start: does the host's part of the engine. It creates the boot scene's objects with
// the game's classes (GameManager, ChallengeClient with its RemoteClock, JukeBox, AdsManager, the
// splash), builds the menu scene when the game loads it, and runs frames at the engine's frame rate;
// the engine log goes to the console.
// Usage: Start [server-url] [frames]. The url may also come from GAME_SERVER_URL; with none, the
// stand-in server runs in this process on a free port of 127.0.0.1. Without a frame count it runs
// until stopped.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		int frames = -1, n;
		foreach (string a in args)
			if (int.TryParse(a, out n))
				frames = n;
			else
				url = a;
		if (string.IsNullOrEmpty(url)) {
			url = GameServer.ServerHost.Start("http://127.0.0.1:0").Urls.First();
			Console.WriteLine("stand-in server on " + url);
		}
		BootScene.Build(url);
		bool shown = false;
		for (int i = 0; i != frames; i++) {
			Headless.Step();
			if (!shown && BootScene.FirstScreenShown) {
				shown = true;
				Console.WriteLine("first screen shown at frame " + Time.frameCount);
			}
			Thread.Sleep((int)(Headless.FrameTime * 1000));
		}
		Console.WriteLine("frames: " + Time.frameCount + ", errors: " + Debug.ErrorCount + ", exceptions: " + Headless.ExceptionCount);
		return shown && Debug.ErrorCount == 0 ? 0 : 1;
	}
}

/// <summary>
/// The scenes the game loads, built in code with the game's classes: the boot scene, the menu scene
/// (the UI root with its UIManager, top bar and the first screen's views, MainMenu, the game-event trigger
/// and the tutorial) and the ReloadLevel scene.
/// </summary>
public static class BootScene
{
	const string MAIN_PAGE = "MainPage";

	/// <summary>
	/// Builds the boot scene; url: the game server (http://host:port or host:port).
	/// </summary>
	public static GameManager Build(string url)
	{
		Headless.SceneBuilder = BuildScene;
		GameObject client = new GameObject("ChallengeClient");
		client.AddComponent<ChallengeClient>();
		client.AddComponent<RemoteClock>();
		// The match results (career and betting) play the win or lose jingle: its (inert) clips.
		JukeBox jukeBox = new GameObject("JukeBox").AddComponent<JukeBox>();
		jukeBox.winJingle = new AudioClip();
		jukeBox.loseJingle = new AudioClip();

		AdsManager ads = new GameObject("AdsManager").AddComponent<AdsManager>();
		// The prefab under an inactive holder: only the copy the game makes wakes (and starts the session).
		ads.fusePrefab = Child(View(ads.gameObject, "Prefabs"), "FuseSDK");
		ads.fusePrefab.AddComponent<FuseSDK>();

		GameObject splash = new GameObject("Splash");
		splash.AddComponent<TweenAlpha>().enabled = false;

		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.serverUrl = url.Contains("://") ? new Uri(url).Authority : url;
		gm.splash = splash.AddComponent<SplashLogo>();
		gm.TattooDB = ScriptableObject.CreateInstance<TattooDatabase>();
		return gm;
	}

	/// <summary>
	/// The menu's main page is up (the first screen).
	/// </summary>
	public static bool FirstScreenShown {
		get { return UIManager.Instance != null && MainMenu.GetInstance() != null && UIManager.Instance.CurrentPanel == MAIN_PAGE; }
	}

	static void BuildScene(string scene)
	{
		if (scene == GameManager.MENU_SCENE)
			BuildMenu();
		else if (scene == GameManager.RELOAD_SCENE)
			new GameObject("ReloadLevel").AddComponent<ReloadLevel>();
		else if (scene == GameManager.FIGHT_SCENE)
			FightScene.Build();
		else if (scene.StartsWith("MINI"))
			MinigameScene.Build(scene);
		else
			Debug.LogWarning("No scene " + scene + " in the start");
	}

	static void BuildMenu()
	{
		GameObject root = new GameObject("UIRoot");
		root.tag = "UI_Root";
		UIManager ui = root.AddComponent<UIManager>();
		GameObject camera = Child(root, "Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		ui.Top_UI = Child(root, "Top_UI");
		GameObject black = View(ui.Top_UI, "BlackScreen");
		black.AddComponent<UIBlackScreen>().text = Label(black, "txt");

		ui.dialog = Dialog(root, "dialogs/Dialog").gameObject;
		View(root, "dialogs/PlacementDialog").AddComponent<PlacementDialog>();
		foreach (string v in new[] { "dialogs/QuickSkipDialog", "dialogs/RateDialog", "SponsoredBy" })
			View(root, v);
		GameObject gotoFight = View(root, "main/TutorGotoFight");
		gotoFight.AddComponent<BoxCollider>();
		gotoFight.AddComponent<TutorActionDialog>();
		Label(gotoFight, "baloon/txt_message");
		// The tutorial's arrows (the hub's fight, market tabs, bet and list buttons), found by name when used.
		Arrows(root, "FightArrow", "TabsArrow", "BetArrow", "SmallRightArrow", "ItemArrow", "SmallLeftArrow", "BoostHintArrow");
		ActionDialog(root, "dialogs/QuickActionDialog");
		StatusBar(root);

		GameObject menu = new GameObject("MainMenu");
		menu.tag = "MainMenu";
		MainMenu main = menu.AddComponent<MainMenu>();
		menu.AddComponent<NotEnoughEnergy>().actionDialog = Dialog(root, "dialogs/EnergyHint").gameObject;
		menu.AddComponent<TrainingShortcut>();
		menu.AddComponent<ShopShortcut>();
		menu.AddComponent<NotEnoughCredits>();
		main.mainPage = View(root, "main/" + MAIN_PAGE);
		main.boxers = View(root, "main/Boxers");
		main.market = View(root, "main/Market");
		main.missions = View(root, "main/Missions");
		main.friends = View(root, "main/Friends");
		main.dailyBonus = View(root, "dialogs/DailyBonus");
		main.dailyBonus.AddComponent<DailyBonusController>().receiver = menu;
		main.friendBonus = View(root, "dialogs/FriendBonus");
		main.friendBonus.AddComponent<FriendBonusController>().receiver = menu;
		main.installBonus = View(root, "dialogs/InstallBonus");
		main.installBonus.AddComponent<FirstInstallBonusController>().receiver = menu;
		ShopScene.Build(root, main);
		BoxersScene.Build(root, main);
		MarketScene.Build(root, main);
		BettingScene.Build(root, main);
		TrainingScene.Build(root, main);

		ui.menuBar = Child(root, "MenuBar").AddComponent<MenuBar>();
		foreach (var tab in new[] { ("tab_fight", main.mainPage), ("tab_boxers", main.boxers), ("tab_market", main.market), ("tab_missions", main.missions), ("tab_friends", main.friends) }) {
			GameObject t = Button(ui.menuBar.gameObject, tab.Item1);
			ActivateScreen a = t.AddComponent<ActivateScreen>();
			a.target = tab.Item2;
			a.screenType = UIManager.OpenMode.Panel;
		}

		// The main page's ways into the career (the hub's external entry point), the options and the ranking.
		Button(main.mainPage, "ibtn_career").AddComponent<ButtonSendMessageUpward>().messageName = "ShowTournamentList";
		foreach (var entry in new[] { ("ibtn_options", "main/Options"), ("ibtn_ranking", "main/Ranking") }) {
			ActivateScreen a = Button(main.mainPage, entry.Item1).AddComponent<ActivateScreen>();
			a.target = View(root, entry.Item2);
			a.screenType = UIManager.OpenMode.SubPanel;
		}

		GameEventsTrigger trigger = new GameObject("GameEventsTrigger").AddComponent<GameEventsTrigger>();
		Tutorial tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
		tutorial.tutorPopup = TutorPopup(root);
		tutorial.tutorPanel = Child(root, "TutorPanel").transform;
		OptionsScene.Build(root, main, trigger);
		TournamentScene.Build(root, trigger);
		CareerScene.Build(root);
		// Each screen shows the top bar's boxer bar (those that act on the current boxer) or its gym bar.
		string[] boxerScreens = { "Boxers", "BoxerTraining", "TrainingActivities", "MinigameResults", "BoxerEquip", "VisualShop", "UpgradeShop" };
		foreach (Transform screen in Child(root, "main").transform)
			if (!screen.name.StartsWith("Tutor") && screen.name != "QuotaMarkers")
				screen.gameObject.AddComponent<StatusBarChooser>().statusType = boxerScreens.Contains(screen.name) ? StatusBarChooser.StatusType.Character : StatusBarChooser.StatusType.Gym;
	}

	// The helpers the scenes share (the *Scene files use them through "using static BootScene").

	/// <summary>
	/// The object at path under parent, made with its missing parents.
	/// </summary>
	public static GameObject Child(GameObject parent, string path)
	{
		foreach (string name in path.Split('/')) {
			Transform t = parent.transform.Find(name);
			if (t == null) {
				t = new GameObject(name).transform;
				t.parent = parent.transform;
			}
			parent = t.gameObject;
		}
		return parent;
	}

	/// <summary>
	/// A view: made inactive, so its components wake when it is first shown.
	/// </summary>
	internal static GameObject View(GameObject parent, string path)
	{
		GameObject view = Child(parent, path);
		view.SetActive(false);
		return view;
	}

	internal static UILabel Label(GameObject parent, string path)
	{
		return Child(parent, path).AddComponent<UILabel>();
	}

	internal static GameObject Button(GameObject parent, string path)
	{
		GameObject b = Child(parent, path);
		b.AddComponent<UIImageButtonEx>();
		b.AddComponent<BoxCollider>();
		return b;
	}

	/// <summary>A scrolled panel (panel, draggable panel).</summary>
	internal static GameObject Scroll(GameObject parent, string path)
	{
		GameObject scroll = Child(parent, path);
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIDraggablePanel>();
		return scroll;
	}

	/// <summary>A scrolled list: its container at path in the scroll, count rows made by row, then the list's component.</summary>
	internal static T Rows<T>(GameObject scroll, string path, int count, Action<GameObject> row) where T : Component
	{
		GameObject list = Child(scroll, path);
		for (int i = 0; i < count; i++)
			row(Child(list, "Item" + i));
		return list.AddComponent<T>();
	}

	/// <summary>An option dialog (inactive): its message, option and cancel buttons and backdrop; without options, a tap on it answers.</summary>
	internal static UIDialog Dialog(GameObject root, string path)
	{
		GameObject dialog = View(root, path);
		dialog.AddComponent<BoxCollider>();
		UIDialog d = dialog.AddComponent<UIDialog>();
		d.text = Label(dialog, "txt_message");
		d.btnCancel = Button(dialog, "ibtn_cancel");
		d.btn1 = Button(dialog, "ibtn_opt1").AddComponent<UILabel>().gameObject;
		d.btn2 = Button(dialog, "ibtn_opt2").AddComponent<UILabel>().gameObject;
		Child(dialog, "black_bg");
		return d;
	}

	/// <summary>A popup (inactive) that confirms an action for its price (CompleteActivityDialog).</summary>
	internal static GameObject ActionDialog(GameObject root, string path)
	{
		GameObject dialog = View(root, path);
		CompleteActivityDialog d = dialog.AddComponent<CompleteActivityDialog>();
		d.btnAction = Button(dialog, "ibtn_ok").AddComponent<UILabel>().gameObject;
		d.btnCancel = Button(dialog, "ibtn_cancel");
		d.dialogText = Label(dialog, "txt_message").gameObject;
		return dialog;
	}

	/// <summary>The tutor popup (inactive) with its text.</summary>
	static GameObject TutorPopup(GameObject root)
	{
		GameObject tutor = View(root, "main/TutorPopup");
		tutor.AddComponent<BoxCollider>();
		tutor.AddComponent<TutorialPopupScreen>().tutorialText = Label(tutor, "txt_tutor");
		return tutor;
	}

	/// <summary>The tutorial's arrows (their graphic is the first child), idle until activated.</summary>
	static void Arrows(GameObject root, params string[] names)
	{
		foreach (string name in names) {
			GameObject arrow = Child(root, "TutorPanel/" + name);
			arrow.AddComponent<TutorialArrow>().enabled = false;
			arrow.AddComponent<Animation>();
			arrow.AddComponent<AttachToObject>();
			Child(arrow, "arrow").SetActive(false);
		}
	}

	/// <summary>A popup's template (a label with its PopupText) under the (inactive) holder.</summary>
	internal static GameObject Popup(GameObject prefabs, string name)
	{
		GameObject popup = Label(prefabs, name).gameObject;
		popup.AddComponent<PopupText>();
		return popup;
	}

	/// <summary>
	/// A boxer's stats bar (StatsPanel): a CharacterStat per stat, named by the stat, with its fill, level,
	/// value and lock; with a popup, each bar animates its gains, which pop up from popup.
	/// </summary>
	internal static GameObject StatsBar(GameObject parent, GameObject popup = null, float animTime = 0)
	{
		GameObject panel = Child(parent, "stats");
		panel.AddComponent<StatsPanel>();
		foreach (string s in CharacterAttributes.stats) {
			CharacterStat stat = Child(panel, s).AddComponent<CharacterStat>();
			stat.xpFill = Child(stat.gameObject, "pgsb_" + s).AddComponent<UIFilledSprite>();
			stat.levelBar = Child(stat.gameObject, "img_orangeBG").AddComponent<UIFilledSprite>();
			stat.value = Label(stat.gameObject, "txt_" + s + "Value");
			Child(stat.gameObject, "slc_locked");
			if (popup != null)
				Animated(stat, "img_ico_" + s, popup, animTime);
		}
		return panel;
	}

	/// <summary>The bar counts its gains up (StatBarAnimation): its icon, flash, particles and the popups of popup.</summary>
	static void Animated(XpBaseAttributeBar bar, string icon, GameObject popup, float animTime)
	{
		StatBarAnimation anim = bar.gameObject.AddComponent<StatBarAnimation>();
		anim.imgIcon = Child(bar.gameObject, icon).AddComponent<UISprite>();
		anim.textValue = bar.value;
		anim.whiteBG = Child(bar.gameObject, "white").AddComponent<UISprite>();
		anim.particles = Child(bar.gameObject, "fx").AddComponent<ParticleSystem>();
		anim.spawner = Child(bar.gameObject, "popups").AddComponent<PopupSpawner>();
		anim.spawner.popupPrefab = popup;
		anim.animTime = animTime;
	}

	/// <summary>
	/// The top bar's boxer bar (StatusBar, inactive until a screen's StatusBarChooser shows it): the current
	/// boxer's name, weight, head, belts, stats, energy (its plus button opens the energy shop) and level.
	/// </summary>
	static void StatusBar(GameObject root)
	{
		GameObject view = View(root, "TopBar/StatusBar");
		StatusBar bar = view.AddComponent<StatusBar>();
		GameObject popup = Popup(View(view, "prefabs"), "statPopup");
		bar.txtBoxerName = Label(view, "txt_name").gameObject;
		bar.txtBoxerCategory = Label(view, "txt_category").gameObject;
		bar.boxerTexture = Head(view, "head");
		bar.belts = Belts(view);
		bar.statsPanel = StatsBar(view, popup, 0.5f);
		EnergyBar energy = Child(view, "EnergyBar").AddComponent<EnergyBar>();
		energy.imgIcon = Child(energy.gameObject, "img_icon").AddComponent<UISprite>();
		energy.imgIcon.gameObject.AddComponent<TweenColor>().enabled = false;
		energy.levelBar = Child(energy.gameObject, "pgsb_energybar").AddComponent<UIFilledSprite>();
		energy.textValue = Label(energy.gameObject, "txt_boxer_energy");
		energy.timer = Label(energy.gameObject, "timer").gameObject;
		energy.deltaEnergy = Child(energy.gameObject, "delta").AddComponent<UISpriteSlice>();
		energy.deltaEffectTime = 1;
		energy.spawner = Child(energy.gameObject, "popups").AddComponent<PopupSpawner>();
		energy.spawner.popupPrefab = popup;
		UIEventListener.Get(Button(energy.gameObject, "btn_plus"));
		bar.energyBar = energy.gameObject;
		bar.levelBar = Level(view);
		LevelBar level = bar.levelBar.GetComponent<LevelBar>();
		level.xpFill = Child(bar.levelBar, "fill").AddComponent<UIFilledSprite>();
		level.levelBar = Child(bar.levelBar, "level").AddComponent<UIFilledSprite>();
		Animated(level, "img_icon", popup, 0.5f);
	}

	/// <summary>The popup (inactive) that tells a feature is unlocked.</summary>
	internal static GameObject Unlocked(GameObject root, string path, GameFeature feature)
	{
		GameObject dlg = View(root, path);
		dlg.AddComponent<BoxCollider>();
		dlg.AddComponent<FeatureUnlockedDialog>().feature = feature;
		return dlg;
	}

	/// <summary>The weight tabs: one per category.</summary>
	internal static TabBar WeightTabs(GameObject parent)
	{
		TabBar tabs = Child(parent, "Tabs").AddComponent<TabBar>();
		tabs.tabs = CharacterAttributes.categories.Select(c => Button(tabs.gameObject, c)).ToArray();
		return tabs;
	}

	/// <summary>The 2D picture of the 3D boxer.</summary>
	internal static void BoxerTexture(GameObject parent, string path)
	{
		Child(parent, path + "/Texture").AddComponent<UITexture>();
		Child(parent, path).AddComponent<UIBoxerTexture>();
	}

	/// <summary>A level bar with its value.</summary>
	internal static GameObject Level(GameObject parent, string path = "level")
	{
		GameObject level = Child(parent, path);
		level.AddComponent<LevelBar>().value = Label(level, "value");
		return level;
	}

	/// <summary>A boxer's head picture.</summary>
	internal static GameObject Head(GameObject parent, string path)
	{
		GameObject head = Child(parent, path);
		head.AddComponent<UITexture>();
		head.AddComponent<BoxerSnapTexture>();
		return head;
	}

	/// <summary>A boxer's equipped items: four icons.</summary>
	internal static GameObject EquipIcons(GameObject parent, string path)
	{
		GameObject icons = Child(parent, path);
		for (int i = 0; i < 4; i++) {
			GameObject icon = Child(icons, "item" + i);
			icon.AddComponent<ChallengeEquipIcon>().icon = Child(icon, "icon");
			Child(icon, "icon").AddComponent<UISprite>();
			Child(icon, "consum_bar_small").AddComponent<ConsumableBar>();
		}
		return icons;
	}

	/// <summary>The button's click sends the message to its screen.</summary>
	internal static void OnClick(GameObject view, GameObject button, string message)
	{
		UIEventListener.Get(button).onClick = go => view.SendMessage(message, go);
	}

	/// <summary>A boxer's belts: three icons (a new one is played in with its tween).</summary>
	internal static BeltsList Belts(GameObject parent)
	{
		GameObject belts = Child(parent, "belts");
		for (int i = 0; i < 3; i++) {
			Child(belts, "belt" + i).AddComponent<UISprite>();
			Child(belts, "belt" + i).AddComponent<TweenScale>().enabled = false;
		}
		return belts.AddComponent<BeltsList>();
	}

	/// <summary>A text baloon (its label measured with its font, on a sliced background).</summary>
	internal static GameObject Baloon(GameObject parent, string path)
	{
		GameObject baloon = Child(parent, path);
		TextBaloon b = baloon.AddComponent<TextBaloon>();
		b.label = Label(baloon, "txt");
		b.label.font = b.label.gameObject.AddComponent<UIFont>();
		b.slicedBg = Child(baloon, "bg").AddComponent<UISlicedSprite>();
		return baloon;
	}

	/// <summary>A price or reward: coins and gems with their icons.</summary>
	internal static GameObject Price(GameObject parent, string path = "price")
	{
		GameObject price = Child(parent, path);
		Label(price, "coins");
		Label(price, "gems");
		Child(price, "img_ico_coins");
		Child(price, "img_ico_dollars");
		return price;
	}

	/// <summary>A user's picture (its texture on itself).</summary>
	internal static FbPicture Picture(GameObject parent)
	{
		FbPicture picture = Child(parent, "picture").AddComponent<FbPicture>();
		picture.image = picture.gameObject.AddComponent<UITexture>();
		return picture;
	}
}
