// The boxers' part of the menu scene, built in code with the game's classes: the roster
// (BoxerSelection with one item per gym slot, and the MatchLoader of the tutorial's fight), another
// user's gym (ParticipantGym), the catalogue market
// (LocalMarket with its offer list, weight tabs, 3D stage and the edit popup that
// hires the boxer), the looks screen (CharacterEquipController with
// the visual and upgrade shops) and the boxer details view (CharacterView).
using System.Linq;
using UnityEngine;
using static BootScene;

public static class BoxersScene
{
	public static void Build(GameObject root, MainMenu main)
	{
		BuildRoster(root, main.boxers);
		// The boxers' textures (none in the headless build), as the engine deserialises them.
		new GameObject("BoxerTextureDB").AddComponent<BoxerTextureDB>().OnAfterDeserialize();
		BuildParticipantGym(root);
		DetailsView(root);
		GameObject market = main.market;
		// Components start in the order they are added: the tabs and the list before the screen.
		TabBar tabs = WeightTabs(market);
		GameObject scroll = Scroll(market, "ScrollView");
		GameObject list = Child(scroll, "List");
		for (int i = 0; i < 3; i++) {
			GameObject row = Child(list, "Item" + i);
			CharacterBaseShopItem item = row.AddComponent<CharacterBaseShopItem>();
			item.btnBuy = Button(row, "ibtn_buy");
			item.price = Child(row, "price");
			Label(item.price, "coins");
			Label(item.price, "gems");
			item.level = Level(row);
		}
		list.AddComponent<UIArrayListWrapped>();
		list.AddComponent<UICenterOnChild>();
		BoxerTexture(market, "BoxerTexture");
		market.AddComponent<BoxerSlotCheck>();
		LocalMarket local = market.AddComponent<LocalMarket>();
		local.stage = Stage(market, local.cameraName);
		local.scrollView = scroll;
		local.tabs = tabs;
		local.btnClose = Button(market, "ibtn_close");
		local.boxerEditPopup = EditPopup(root);
	}

	/// <summary>
	/// The roster (BoxerSelection): one item per gym slot, made in its Awake from the item prefab.
	/// </summary>
	static void BuildRoster(GameObject root, GameObject boxers)
	{
		GameObject scroll = Scroll(boxers, "ScrollView");
		Child(scroll, "list").AddComponent<UICenterOnChild>();
		BoxerTexture(boxers, "boxer/BoxerTexture");
		BoxerSelection selection = boxers.AddComponent<BoxerSelection>();
		// The tutorial's fight starts from the roster.
		boxers.AddComponent<MatchLoader>().sponsoredSplash = Child(root, "SponsoredBy");
		selection.scrollView = scroll;
		selection.stage = Stage(boxers, "CameraLarge");
		selection.equipView = EquipView(root);
		selection.trainingView = View(root, "main/BoxerTraining");
		selection.trainingSpinner = Child(boxers, "TrainingSpinner").transform;
		selection.trainingSpinner.gameObject.AddComponent<AttachToObject>();
		GameObject injury = Child(boxers, "Injury");
		injury.AddComponent<AttachToObject>();
		injury.AddComponent<CharacterInjured>().timerText = Label(injury, "txt_timer");
		selection.injuryObject = injury.transform;
		selection.boxerItemPrefab = RosterItem(View(root, "Prefabs/BoxerItem"));
	}

	/// <summary>
	/// The looks screen (CharacterEquipController): its stage, item list by category, and the visual
	/// and upgrade shops it opens.
	/// </summary>
	static GameObject EquipView(GameObject root)
	{
		GameObject view = View(root, "main/BoxerEquip");
		BoxerTexture(view, "BoxerTexture");
		CharacterEquipController equip = view.AddComponent<CharacterEquipController>();
		equip.stage = Stage(view, "CameraEquip");
		equip.scrollList = Scroll(view, "ScrollView");
		GameObject list = Child(equip.scrollList, "list");
		for (int i = 0; i < 3; i++)
			for (int c = 0; c < 2; c++)
				EquipItem(Child(list, "Row" + i + "/Item" + c));
		list.AddComponent<MultiColWrapped>();
		list.AddComponent<UICenterOnChild>();
		equip.btnBack = Button(view, "ibtn_back");
		equip.btnUpgrade = Button(view, "ibtn_upgrade");
		equip.btnShop = Button(view, "ibtn_shop");
		equip.itemCateogories = Categories(view);
		equip.itemCateogories.tabDefault = ShopItemsConstants.GlovesCategory;
		equip.statusBar = Child(root, "TopBar/StatusBar").GetComponent<StatusBar>();
		GameObject shop = View(root, "main/VisualShop");
		VisualShop visual = shop.AddComponent<VisualShop>();
		visual.listView = Scroll(shop, "list");
		for (int i = 0; i < 3; i++)
			ShopScene.Dressable(Child(visual.listView, "items/Item" + i));
		Child(visual.listView, "items").AddComponent<UIArrayListWrapped>();
		visual.tabs = Categories(shop);
		Label(shop, "ANCHOR_RIGHT/txt_pageTitle");
		UIEventListener.Get(Button(shop, "ibtn_back")).onClick = go => UIManager.Instance.Back();
		equip.visualShop = shop;
		GameObject upgrade = View(root, "main/UpgradeShop");
		UpgradeShop up = upgrade.AddComponent<UpgradeShop>();
		up.listView = Scroll(upgrade, "list");
		GameObject items = Child(up.listView, "items");
		for (int i = 0; i < 2; i++)
			UpgradeRow(Child(items, "Item" + i));
		items.AddComponent<UIArrayListWrapped>();
		up.tabs = Categories(upgrade);
		UIEventListener.Get(Button(upgrade, "ibtn_back")).onClick = go => UIManager.Instance.Back();
		equip.upgradeShop = upgrade;
		return view;
	}

	/// <summary>An item of the looks list (two a row): its icon in a frame, stat boosts, level bar, tap hint and equipped mark.</summary>
	static void EquipItem(GameObject go)
	{
		go.AddComponent<BoxCollider>();
		CharacterEquipItem item = go.AddComponent<CharacterEquipItem>();
		item.icon = Child(go, "frame/img_icon").AddComponent<UISprite>();
		item.statBoost = Child(go, "statBoost");
		for (int i = 0; i < 2; i++) {
			StatModifierIcon stat = Child(item.statBoost, "stat" + i).AddComponent<StatModifierIcon>();
			stat.imgIcon = Child(stat.gameObject, "img_icon").AddComponent<UISprite>();
			stat.txtValue = Label(stat.gameObject, "value");
		}
		item.barSmall = Child(go, "barSmall");
		item.barSmall.AddComponent<ConsumableBar>();
		for (int i = 0; i < 4; i++)
			Child(item.barSmall, "bar" + i).AddComponent<UISprite>();
		Label(go, "txt_tap");
		Child(go, "equipped");
	}

	/// <summary>An owned item's upgrade row: level bar, current and next stats, price, button.</summary>
	static void UpgradeRow(GameObject row)
	{
		Button(row, "ibtn_upgrade");
		Child(row, "fullUpgrade");
		Child(row, "img_arrow0");
		Child(row, "img_icon").AddComponent<UISprite>();
		Child(row, "flash").AddComponent<TweenAlpha>().enabled = false;
		Label(row, "price/coins");
		Label(row, "price/gems");
		GameObject bar = Child(row, "levelBar");
		bar.AddComponent<ConsumableBar>();
		for (int i = 0; i < 4; i++)
			Child(bar, "bar" + i).AddComponent<UISprite>();
		foreach (string s in new[] { "currentStats", "upgradedStats" })
			for (int i = 0; i < 2; i++) {
				GameObject stat = Child(row, s + "/stat" + i);
				Child(stat, "img_icon").AddComponent<UISprite>();
				Label(stat, "value");
				stat.AddComponent<StatModifierIcon>();
			}
		row.AddComponent<UpgradableItem>();
	}

	static TabBar Categories(GameObject parent)
	{
		TabBar tabs = Child(parent, "Categories").AddComponent<TabBar>();
		tabs.tabs = new[] { ShopItemsConstants.GlovesCategory, ShopItemsConstants.ShortsCategory, ShopItemsConstants.ShoesCategory,
			ShopItemsConstants.TattooArmCategory, ShopItemsConstants.TattooChestCategory, ShopItemsConstants.TattooBackCategory }.Select(c => Button(tabs.gameObject, c)).ToArray();
		return tabs;
	}

	/// <summary>
	/// The full-screen details of a boxer (CharacterView, the market's and the career's details view):
	/// its details panel and stage.
	/// </summary>
	static void DetailsView(GameObject root)
	{
		GameObject view = View(root, "main/BoxerDetails");
		BoxerTexture(view, "BoxerTexture");
		CharacterView details = view.AddComponent<CharacterView>();
		details.stage = Stage(view, "CameraLarge");
		details.btnBack = Button(view, "ibtn_back");
		details.details = Child(view, "details");
		BoxerInfo(details.details);
		Button(details.details, "ibtn_stat");
		details.details.AddComponent<CharacterSelectionDetails>();
	}

	/// <summary>
	/// A roster item: the boxer's panel (buttons, info, level, belts, stats, career, bubbles) and the
	/// empty slot's panel (go to market or buy the slot, with its price).
	/// </summary>
	static GameObject RosterItem(GameObject item)
	{
		CharacterSelectionItem slot = item.AddComponent<CharacterSelectionItem>();
		GameObject full = Child(item, "BC_FullSlot"), empty = Child(item, "BC_EmptySlot");
		slot.fullSlot = full.transform;
		slot.emptySlot = empty.transform;
		foreach (string b in new[] { "ibtn_equip", "ibtn_stat", "ibtn_train" }) {
			Button(full, b);
			Label(full, b + "/text");
		}
		BoxerInfo(Child(full, "boxer_info"));
		foreach (string b in new[] { "activities", "training_note" }) {
			Child(full, b).AddComponent<ActivitiesBubble>();
			Label(full, b + "/count");
			Child(full, b + "/count").AddComponent<UISprite>();
		}
		Button(empty, "ibtn_action");
		Label(empty, "ibtn_action/text");
		Label(empty, "price/coins");
		Label(empty, "price/gems");
		Label(empty, "txt_empty");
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
			Label(panel, "info/" + l);
		Child(panel, "info/img_country/image").AddComponent<UISprite>();
		Level(panel);
		Belts(panel);
		StatsBar(panel);
		GameObject career = Child(panel, "statistics");
		career.AddComponent<CharacterCareerPanel>();
		foreach (string l in new[] { "wins", "winsKO", "losses", "lossesKO", "rounds", "coins", "gems" })
			Label(career, "txt_" + l + "_value");
	}

	/// <summary>
	/// Another user's gym (ParticipantGym, opened from the tournament standings and the ranking with
	/// the user in the context): the user's name and picture, one details item per gym slot.
	/// </summary>
	static void BuildParticipantGym(GameObject root)
	{
		GameObject view = View(root, "main/ParticipantGym");
		GameObject scroll = Child(view, "ScrollView");
		scroll.AddComponent<UIPanel>();
		GameObject grid = Child(scroll, "Grid");
		grid.AddComponent<UICenterOnChild>();
		BoxerTexture(view, "BoxerTexture");
		ParticipantInfo user = Child(view, "user").AddComponent<ParticipantInfo>();
		user.userName = Label(view, "user/txt_name");
		user.picture = Child(view, "user/picture").AddComponent<FbPicture>();
		user.picture.image = Child(view, "user/picture/image").AddComponent<UITexture>();
		ParticipantGym gym = view.AddComponent<ParticipantGym>();
		gym.scrollView = scroll.AddComponent<UIDraggablePanel>();
		gym.listView = grid.AddComponent<UIGrid>();
		gym.stage = Stage(view, "CameraLarge");
		gym.userDetails = user;
		UIEventListener.Get(Button(view, "ibtn_back")).onClick = go => UIManager.Instance.Back();
		GameObject item = View(root, "Prefabs/BoxerDetails");
		BoxerInfo(item);
		Button(item, "ibtn_stat");
		item.AddComponent<CharacterSelectionDetails>();
		gym.itemPrefab = item;
	}

	/// <summary>
	/// The 3D stage: a camera of the given name, its light and the boxer: its animation and the rig
	/// the customisation looks into (head bone, model group; no meshes).
	/// </summary>
	internal static GameObject Stage(GameObject parent, string camera)
	{
		GameObject stage = Child(parent, "Stage");
		Character3DSelection selection = stage.AddComponent<Character3DSelection>();
		Child(stage, camera).AddComponent<Camera>();
		Child(stage, "Light").AddComponent<Light>();
		selection.boxuer = Child(stage, "Boxer");
		selection.boxuer.AddComponent<Animation>();
		Child(selection.boxuer, "Hips/Spine/Spine1/Spine2/Neck/Head");
		// One model per body (its materials: body, pants, boots, gloves), as the customisation picks them.
		GameObject models = Child(selection.boxuer, "mixamo:mixamo");
		foreach (string m in BoxerConfig.Instance.config.models)
			foreach (string b in BoxerConfig.Instance.config.bodynessBinding.Distinct())
				Child(models, CharacterCustomization.BuildBodyModelName(m, b)).AddComponent<SkinnedMeshRenderer>().materials =
					new[] { "Body", "RT_Pants", "RT_Stiv", "Guanto" }.Select(n => new Material(null) { name = n }).ToArray();
		selection.boxuer.AddComponent<CharacterCustomization>();
		return stage;
	}

	static GameObject EditPopup(GameObject root)
	{
		GameObject popup = View(root, "dialogs/BoxerEdit");
		BoxerEditPopup edit = popup.AddComponent<BoxerEditPopup>();
		edit.nameInput = Child(popup, "input_name").AddComponent<ChangeNameInputField>();
		edit.aliasInput = Child(popup, "input_alias").AddComponent<ChangeNameInputField>();
		GameObject nations = Child(popup, "nation");
		nations.AddComponent<BoxCollider>();
		edit.nationPicker = nations.AddComponent<NationPicker>();
		// The picker's popup, built closed: a vertical scroll of nation rows (flag and name).
		edit.nationPicker.popup = Scroll(nations, "popup");
		edit.nationPicker.popup.SetActive(false);
		edit.nationPicker.popup.AddComponent<BoxCollider>();
		edit.nationPicker.popup.GetComponent<UIDraggablePanel>().scale = new Vector3(0f, 1f, 0f);
		GameObject nationList = Child(edit.nationPicker.popup, "list");
		for (int i = 0; i < 4; i++) {
			GameObject row = Child(nationList, "Item" + i);
			row.AddComponent<UISprite>();
			Label(row, "txt_name");
			row.AddComponent<NationPickerEntry>();
		}
		nationList.AddComponent<UIArrayListWrapped>();
		edit.nationPicker.label = Label(nations, "label");
		edit.nationPicker.listView = nationList.transform;
		edit.btnConfirm = Button(popup, "ibtn_confirm");
		return popup;
	}
}
