// The boxers' part of the menu scene, built in code with the game's classes: the roster
// (BoxerSelection with one item per gym slot), another user's gym (ParticipantGym), the catalogue market
// (LocalMarket with its offer list, weight tabs, 3D stage, tutorial arrow and the edit popup that
// hires the boxer), and the tutor popup of its help screen.
using System.Linq;
using UnityEngine;

public static class BoxersScene
{
	public static void Build(GameObject root, MainMenu main)
	{
		BuildRoster(root, main.boxers);
		BuildParticipantGym(root);
		GameObject market = main.market;
		// Components start in the order they are added: the tabs and the list before the screen.
		TabBar tabs = Child(market, "Tabs").AddComponent<TabBar>();
		tabs.tabs = CharacterAttributes.categories.Select(c => Child(tabs.gameObject, c)).ToArray();
		GameObject scroll = Child(market, "ScrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIDraggablePanel>();
		GameObject list = Child(scroll, "List");
		for (int i = 0; i < 3; i++) {
			GameObject row = Child(list, "Item" + i);
			CharacterBaseShopItem item = row.AddComponent<CharacterBaseShopItem>();
			item.btnBuy = Child(row, "ibtn_buy");
			item.price = Child(row, "price");
			Child(item.price, "coins").AddComponent<UILabel>();
			Child(item.price, "gems").AddComponent<UILabel>();
			item.level = Child(row, "level");
			item.level.AddComponent<LevelBar>().value = Child(item.level, "value").AddComponent<UILabel>();
		}
		list.AddComponent<UIArrayListWrapped>();
		list.AddComponent<UICenterOnChild>();
		Child(market, "BoxerTexture/Texture").AddComponent<UITexture>();
		Child(market, "BoxerTexture").AddComponent<UIBoxerTexture>();
		market.AddComponent<BoxerSlotCheck>();
		LocalMarket local = market.AddComponent<LocalMarket>();
		local.stage = Stage(market, local.cameraName);
		local.scrollView = scroll;
		local.tabs = tabs;
		local.btnClose = Child(market, "ibtn_close");
		local.boxerEditPopup = EditPopup(root);
		// The tutorial's arrow over the weight tabs (its graphic is the first child), idle until activated.
		GameObject arrow = Child(root, "TutorPanel/TabsArrow");
		arrow.AddComponent<TutorialArrow>().enabled = false;
		arrow.AddComponent<Animation>();
		Child(arrow, "arrow");
		// The tutor popup that shows the market's help screen once the tutorial is over.
		GameObject tutor = Child(root, "main/TutorPopup");
		tutor.SetActive(false);
		if (tutor.GetComponent<TutorialPopupScreen>() == null)
			tutor.AddComponent<TutorialPopupScreen>().tutorialText = Child(tutor, "txt_tutor").AddComponent<UILabel>();
	}

	/// <summary>
	/// The roster (BoxerSelection): one item per gym slot, made in its Awake from the item prefab.
	/// </summary>
	static void BuildRoster(GameObject root, GameObject boxers)
	{
		GameObject scroll = Child(boxers, "ScrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIDraggablePanel>();
		Child(scroll, "list").AddComponent<UICenterOnChild>();
		Child(boxers, "boxer/BoxerTexture/Texture").AddComponent<UITexture>();
		Child(boxers, "boxer/BoxerTexture").AddComponent<UIBoxerTexture>();
		BoxerSelection selection = boxers.AddComponent<BoxerSelection>();
		selection.scrollView = scroll;
		selection.stage = Stage(boxers, "CameraLarge");
		selection.equipView = Child(root, "main/BoxerEquip");
		selection.trainingView = Child(root, "main/BoxerTraining");
		foreach (GameObject view in new[] { selection.equipView, selection.trainingView })
			view.SetActive(false);
		selection.trainingSpinner = Child(boxers, "TrainingSpinner").transform;
		selection.trainingSpinner.gameObject.AddComponent<AttachToObject>();
		GameObject injury = Child(boxers, "Injury");
		injury.AddComponent<AttachToObject>();
		injury.AddComponent<CharacterInjured>().timerText = Child(injury, "txt_timer").AddComponent<UILabel>();
		selection.injuryObject = injury.transform;
		selection.boxerItemPrefab = RosterItem(Child(root, "Prefabs/BoxerItem"));
	}

	/// <summary>
	/// A roster item: the boxer's panel (buttons, info, level, belts, stats, career, bubbles) and the
	/// empty slot's panel (go to market or buy the slot, with its price).
	/// </summary>
	static GameObject RosterItem(GameObject item)
	{
		item.SetActive(false);
		CharacterSelectionItem slot = item.AddComponent<CharacterSelectionItem>();
		GameObject full = Child(item, "BC_FullSlot"), empty = Child(item, "BC_EmptySlot");
		slot.fullSlot = full.transform;
		slot.emptySlot = empty.transform;
		foreach (string b in new[] { "ibtn_equip", "ibtn_stat", "ibtn_train" }) {
			Child(full, b).AddComponent<UIImageButtonEx>();
			Child(full, b + "/text").AddComponent<UILabel>();
		}
		BoxerInfo(Child(full, "boxer_info"));
		foreach (string b in new[] { "activities", "training_note" }) {
			Child(full, b).AddComponent<ActivitiesBubble>();
			Child(full, b + "/count").AddComponent<UILabel>();
			Child(full, b + "/count").AddComponent<UISprite>();
		}
		Child(empty, "ibtn_action").AddComponent<UIImageButtonEx>();
		Child(empty, "ibtn_action/text").AddComponent<UILabel>();
		Child(empty, "price/coins").AddComponent<UILabel>();
		Child(empty, "price/gems").AddComponent<UILabel>();
		Child(empty, "txt_empty").AddComponent<UILabel>();
		foreach (string i in new[] { "img_plus", "img_lock", "img_lock2" })
			Child(empty, i);
		return item;
	}

	/// <summary>
	/// A boxer's details under panel: name, nickname, weight, nation and flag, level bar, belts, stats
	/// and career.
	/// </summary>
	static void BoxerInfo(GameObject panel)
	{
		foreach (string l in new[] { "txt_name", "txt_nickname", "txt_category", "txt_country" })
			Child(panel, "info/" + l).AddComponent<UILabel>();
		Child(panel, "info/img_country/image").AddComponent<UISprite>();
		GameObject level = Child(panel, "level");
		level.AddComponent<LevelBar>().value = Child(level, "value").AddComponent<UILabel>();
		GameObject belts = Child(panel, "belts");
		belts.AddComponent<BeltsList>();
		for (int i = 0; i < 3; i++)
			Child(belts, "belt" + i).AddComponent<UISprite>();
		Child(panel, "stats").AddComponent<StatsPanel>();
		GameObject career = Child(panel, "statistics");
		career.AddComponent<CharacterCareerPanel>();
		foreach (string l in new[] { "wins", "winsKO", "losses", "lossesKO", "rounds", "coins", "gems" })
			Child(career, "txt_" + l + "_value").AddComponent<UILabel>();
	}

	/// <summary>
	/// Another user's gym (ParticipantGym, opened from the tournament standings and the ranking with
	/// the user in the context): the user's name and picture, one details item per gym slot.
	/// </summary>
	static void BuildParticipantGym(GameObject root)
	{
		GameObject view = Child(root, "main/ParticipantGym");
		view.SetActive(false);
		GameObject scroll = Child(view, "ScrollView");
		scroll.AddComponent<UIPanel>();
		GameObject grid = Child(scroll, "Grid");
		grid.AddComponent<UICenterOnChild>();
		Child(view, "BoxerTexture/Texture").AddComponent<UITexture>();
		Child(view, "BoxerTexture").AddComponent<UIBoxerTexture>();
		ParticipantInfo user = Child(view, "user").AddComponent<ParticipantInfo>();
		user.userName = Child(view, "user/txt_name").AddComponent<UILabel>();
		user.picture = Child(view, "user/picture").AddComponent<FbPicture>();
		user.picture.image = Child(view, "user/picture/image").AddComponent<UITexture>();
		ParticipantGym gym = view.AddComponent<ParticipantGym>();
		gym.scrollView = scroll.AddComponent<UIDraggablePanel>();
		gym.listView = grid.AddComponent<UIGrid>();
		gym.stage = Stage(view, "CameraLarge");
		gym.userDetails = user;
		GameObject item = Child(root, "Prefabs/BoxerDetails");
		item.SetActive(false);
		BoxerInfo(item);
		Child(item, "ibtn_stat");
		item.AddComponent<CharacterSelectionDetails>();
		gym.itemPrefab = item;
	}

	/// <summary>
	/// The 3D stage: a camera of the given name, its light and the boxer: its animation and the rig
	/// the customisation looks into (head bone, model group; no meshes).
	/// </summary>
	static GameObject Stage(GameObject parent, string camera)
	{
		GameObject stage = Child(parent, "Stage");
		Character3DSelection selection = stage.AddComponent<Character3DSelection>();
		Child(stage, camera).AddComponent<Camera>();
		Child(stage, "Light").AddComponent<Light>();
		selection.boxuer = Child(stage, "Boxer");
		selection.boxuer.AddComponent<Animation>();
		Child(selection.boxuer, "Hips/Spine/Spine1/Spine2/Neck/Head");
		Child(selection.boxuer, "mixamo:mixamo");
		selection.boxuer.AddComponent<CharacterCustomization>();
		return stage;
	}

	static GameObject EditPopup(GameObject root)
	{
		GameObject popup = Child(root, "dialogs/BoxerEdit");
		popup.SetActive(false);
		BoxerEditPopup edit = popup.AddComponent<BoxerEditPopup>();
		edit.nameInput = Child(popup, "input_name").AddComponent<ChangeNameInputField>();
		edit.aliasInput = Child(popup, "input_alias").AddComponent<ChangeNameInputField>();
		GameObject nations = Child(popup, "nation");
		nations.AddComponent<UIPanel>();
		nations.AddComponent<UIDraggablePanel>();
		GameObject nationList = Child(nations, "list");
		nationList.AddComponent<UIArrayListWrapped>();
		edit.nationPicker = nations.AddComponent<NationPicker>();
		edit.nationPicker.popup = Child(nations, "popup");
		edit.nationPicker.label = Child(nations, "label").AddComponent<UILabel>();
		edit.nationPicker.listView = nationList.transform;
		edit.btnConfirm = Child(popup, "ibtn_confirm");
		return popup;
	}

	static GameObject Child(GameObject parent, string path)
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
}
