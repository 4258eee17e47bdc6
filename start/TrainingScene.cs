// The menu scene's trainings, built in code with the game's classes: the category list that the roster's
// training button opens (ActivitySelectionController in BoxerSelection's trainingView, with the popup that
// finishes a running training for gems), the list of a category's activities and minigames
// (SubActivitySelectionController), and the minigame results screen that GameManager shows back from a
// minigame (MinigameResults), whose gains fly to the top bar's stats bar; and the option dialog of the training
// hint (TrainingShortcut) shown before a challenge the boxer is not trained for.
using UnityEngine;
using static BootScene;

public static class TrainingScene
{
	public const string RESULTS = "main/MinigameResults";

	public static void Build(GameObject root, MainMenu main)
	{
		main.GetComponent<TrainingShortcut>().dialog = Dialog(root, "dialogs/TrainHint").gameObject;

		GameObject view, item;
		BasicList list = ListView(root, "main/BoxerTraining", out view, out item);
		ActivitySelectionController c = view.AddComponent<ActivitySelectionController>();
		c.basicList = list;
		c.subActivityView = SubActivities(root);
		c.completeDialog = ActionDialog(root, "dialogs/CompleteActivity");
		TrainingActivityItem row = item.AddComponent<TrainingActivityItem>();
		Label(item, "txt_inviteDescription");
		row.imgBig = Child(item, "img").AddComponent<UISprite>();
		row.timer = Label(item, "timer").gameObject;
		row.btnStart = Button(item, "ibtn_start").AddComponent<UILabel>().gameObject;
		row.btnHelp = Button(item, "ibtn_help");
		row.btnComplete = Button(item, "ibtn_complete");
		row.gains = Gains(item, "gains");
		Results(root);
	}

	/// <summary>The activity list of a category, with its rows.</summary>
	static GameObject SubActivities(GameObject root)
	{
		GameObject view, item;
		BasicList list = ListView(root, "main/TrainingActivities", out view, out item);
		SubActivitySelectionController c = view.AddComponent<SubActivitySelectionController>();
		c.basicList = list;
		c.pageTitle = Label(view, "txt_pageTitle").gameObject;
		TrainingSubActivityItem row = item.AddComponent<TrainingSubActivityItem>();
		Child(item, "minigains/img_icon").AddComponent<UISprite>();
		foreach (string l in new[] { "description/txt_trainingTitle", "description/txt_timeValue", "lvl/txt_boxer_level", "energy/txt_boxer_energy",
			"price/coins", "price/gems", "ibtn_start/label", "ibtn_boost/label", "timer", "minigains/txt_pointsMax", "minigains/txt_pointsMin", "minigains/txt_valuePercent" })
			Label(item, l);
		Child(item, "description/img_icon_large").AddComponent<UISprite>();
		row.btnStart = Button(item, "ibtn_start");
		row.btnBoost = Button(item, "ibtn_boost");
		row.boxerEnergy = Child(item, "energy");
		row.boxerLvl = Child(item, "lvl");
		row.price = Child(item, "price");
		row.gains = Gains(item, "gains").transform;
		row.miniGains = Child(item, "minigains").transform;
		row.miniSticker = Child(item, "sticker");
		return view;
	}

	/// <summary>The results of a minigame; its gains fly (BonusAnimations) to the top bar's stats bar.</summary>
	static void Results(GameObject root)
	{
		GameObject view = View(root, RESULTS);
		MinigameResults r = view.AddComponent<MinigameResults>();
		r.collectButton = Label(view, "ibtn_collect").gameObject;
		r.collectButton.AddComponent<BoxCollider>();
		foreach (string l in new[] { "description/txt_trainingTitle", "description/txt_performance", "ANCHOR_RIGHT/txt_pageTitle" })
			Label(view, l);
		Child(view, "description/img_icon_large").AddComponent<UISprite>();
		Gains(view, "gains");
		Child(root, "BonusAnimations").GetComponent<BonusAnimations>().statsBar = Child(root, "TopBar/StatusBar/stats").transform;
	}

	/// <summary>A screen (inactive until shown) with a list whose items are made from a template.</summary>
	static BasicList ListView(GameObject root, string path, out GameObject view, out GameObject template)
	{
		view = View(root, path);
		Scroll(view, "panel");
		BasicList list = Child(view, "panel/grid").AddComponent<BasicList>();
		GameObject prefabs = View(view, "prefabs");
		list.prefab = template = Child(prefabs, "item");
		return list;
	}

	/// <summary>Gain slots: an icon, the points and the boost percent for each stat.</summary>
	static GameObject Gains(GameObject parent, string path)
	{
		GameObject gains = Child(parent, path);
		foreach (string s in CharacterAttributes.stats) {
			Child(gains, s + "/img_icon").AddComponent<UISprite>();
			Label(gains, s + "/txt_pointsValue");
			Label(gains, s + "/txt_valuePercent");
		}
		return gains;
	}
}
