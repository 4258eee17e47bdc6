// The menu scene's shop and bonus parts, built with the game's classes: the item lists of the daily and
// friends bonus popups (the menu shows them at its start), the top bar's cash panel and the reward
// animations (BonusAnimations) that fly gained coins and gems to it, the credits shop and the popup
// that offers to pay missing coins in gems, with the ads-reward popup; the energy shop, the fight items'
// categories and products, and the training boosts, each with its rows.
using UnityEngine;
using static BootScene;

public static class ShopScene
{
	public static void Build(GameObject root, MainMenu main)
	{
		// Prefabs: kept under an inactive object, so only their copies wake.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		main.dailyBonus.GetComponent<DailyBonusController>().scrollList = List(main.dailyBonus, Item<DailyBonusItem>(prefabs));
		FriendBonusController friends = main.friendBonus.GetComponent<FriendBonusController>();
		friends.scrollList = List(main.friendBonus, Item<FriendBonusItem>(prefabs));
		friends.btnClose = Button(main.friendBonus, "ibtn_close");
		friends.btnInvite = Button(main.friendBonus, "ibtn_invite");
		main.installBonus.GetComponent<FirstInstallBonusController>().itemRedeem = Item<FirstInstallBonusItem>(main.installBonus);

		CashPanel cash = Child(root, "TopBar/CashPanel").AddComponent<CashPanel>();
		cash.coinsBtn = Child(cash.gameObject, "coins");
		cash.coinsBtn.AddComponent<BoxCollider>();
		cash.bucksBtn = Child(cash.gameObject, "dollars");
		cash.bucksBtn.AddComponent<BoxCollider>();
		cash.coinsFx = Fx(Child(cash.coinsBtn, "img_ico_coins"));
		cash.gemsFx = Fx(Child(cash.bucksBtn, "img_ico_dollars"));
		cash.spawner = Child(cash.gameObject, "popups").AddComponent<PopupSpawner>();
		cash.spawner.popupPrefab = Popup(prefabs, "popup");

		BonusAnimations anims = Child(root, "BonusAnimations").AddComponent<BonusAnimations>();
		anims.panel = anims.gameObject.AddComponent<UIPanel>();
		anims.cashPanel = cash.gameObject;
		anims.bonusPrefab = Child(prefabs, "bonus");
		Child(anims.bonusPrefab, "bg");
		Child(anims.bonusPrefab, "img").AddComponent<UISprite>();
		Child(anims.bonusPrefab, "fx").AddComponent<ParticleSystem>();

		NotEnoughCredits credits = main.GetComponent<NotEnoughCredits>();
		credits.virtualCreditsShop = View(root, "main/CreditsShop");
		CreditsShop shop = credits.virtualCreditsShop.AddComponent<CreditsShop>();
		credits.virtualCreditsShop.AddComponent<AdsRewardListener>();
		credits.virtualCreditsShop.GetComponent<AdsRewardListener>().adsRewardPopup = AdsReward(root);
		shop.btnBucks = Tab(shop.gameObject, "tab_bucks");
		shop.btnCoins = Tab(shop.gameObject, "tab_coins");
		shop.scrollList = Rows<UIArrayListWrapped>(Scroll(shop.gameObject, "list"), "items", 3, Sku);
		credits.missingCoinsDialog = View(root, "dialogs/MissingCoinsDialog");
		MissingCoinsDialog missing = credits.missingCoinsDialog.AddComponent<MissingCoinsDialog>();
		missing.btnConfirm = Button(missing.gameObject, "ibtn_ok");
		missing.btnCancel = Button(missing.gameObject, "ibtn_cancel");
		missing.txtMessage = Label(missing.gameObject, "txt_message");

		NotEnoughEnergy energy = main.GetComponent<NotEnoughEnergy>();
		energy.energyShop = View(root, "main/EnergyShop");
		EnergyShop bars = energy.energyShop.AddComponent<EnergyShop>();
		bars.txtPageTitle = Label(bars.gameObject, "ANCHOR_RIGHT/txt_pageTitle").gameObject;
		bars.sponsoredBy = Label(bars.gameObject, "sponsoredBy").gameObject;
		bars.sponsoredBy.SetActive(false);
		bars.scrollList = Rows<UIArrayListWrapped>(Scroll(bars.gameObject, "list"), "items", 3, EnergyRow);

		ShopShortcut shortcut = main.GetComponent<ShopShortcut>();
		shortcut.shopProductList = View(root, "main/ShopProducts");
		ShopProductListController products = shortcut.shopProductList.AddComponent<ShopProductListController>();
		products.listView = Grid(products.gameObject);
		products.txtPageTitle = Label(products.gameObject, "ANCHOR_RIGHT/txt_pageTitle").gameObject;
		products.collectEnergyRestore = Product<ShopCollectEnergyRestore>(Child(prefabs, "restore")).gameObject;
		products.collectEnergyRestore.GetComponent<ShopCollectEnergyRestore>().energy = Label(products.collectEnergyRestore, "energy").gameObject;
		products.collectTechnique = Product<ShopCollectTechnique>(Child(prefabs, "technique")).gameObject;
		products.collectTechnique.GetComponent<ShopCollectTechnique>().fightParam = Child(products.collectTechnique, "fightParam");
		Label(products.collectTechnique, "fightParam/txt_statValue");
		Label(products.collectTechnique, "fightParam/txt_statDesc");
		products.collectStatsBoost = Product<ShopCollectStatsBoostItem>(Child(prefabs, "boost")).gameObject;
		products.collectStatsBoost.GetComponent<ShopCollectStatsBoostItem>().stats = Stats(products.collectStatsBoost);
		shortcut.shopCategoryList = View(root, "main/ShopCategories");
		ShopCategoryController categories = shortcut.shopCategoryList.AddComponent<ShopCategoryController>();
		categories.btnBack = Button(categories.gameObject, "ibtn_back");
		categories.shopItemListView = shortcut.shopProductList;
		categories.listView = Scroll(categories.gameObject, "list");
		Rows<UIArrayListWrapped>(categories.listView, "items", 4, CategoryRow);

		shortcut.shopTrainingBoost = View(root, "main/BoostShop");
		BoostShopController boosts = shortcut.shopTrainingBoost.AddComponent<BoostShopController>();
		boosts.listView = Grid(boosts.gameObject);
		boosts.txtPageTitle = Label(boosts.gameObject, "ANCHOR_RIGHT/txt_pageTitle").gameObject;
		ShopTrainingBoost drink = Product<ShopTrainingBoost>(Child(prefabs, "drink"));
		drink.gameObject.AddComponent<GrayWidgets>();
		drink.stats = Stats(drink.gameObject);
		boosts.trainingBoost = drink.gameObject;
	}

	/// <summary>A screen's list made from templates: "grid" in the scrolled panel "list", with its centring.</summary>
	static GameObject Grid(GameObject view)
	{
		GameObject list = Scroll(view, "list");
		Child(list, "grid").AddComponent<BasicList>();
		Child(list, "grid").AddComponent<UICenterOnChild>().enabled = false;
		return list;
	}

	/// <summary>The parts of a shop row: icon, level limit, price in coins and gems, buy button, flash and sponsored mark.</summary>
	static void Parts(GameObject row)
	{
		Child(row, "img_icon").AddComponent<UISprite>();
		Label(row, "lvl/txt_boxer_level");
		Label(row, "price/coins/txt_coins");
		Label(row, "price/dollars/txt_dollars");
		Label(Button(row, "ibtn_buy"), "txt");
		Child(row, "flash").AddComponent<TweenAlpha>().enabled = false;
		Child(row, "sponsored");
	}

	/// <summary>A shop row of the item lists, with its description.</summary>
	static T Product<T>(GameObject row) where T : ShopBaseItem
	{
		Parts(row);
		T item = row.AddComponent<T>();
		item.imgIcon = Child(row, "img_icon");
		item.boxerLevel = Child(row, "lvl");
		item.price = Child(row, "price");
		item.btnBuy = Child(row, "ibtn_buy");
		item.txtDesc = Label(row, "txt_desc").gameObject;
		return item;
	}

	/// <summary>A row's stats: five stat icons (icon and value).</summary>
	static GameObject Stats(GameObject row)
	{
		GameObject stats = Child(row, "stats");
		for (int i = 0; i < 5; i++) {
			StatModifierIcon stat = Child(stats, "stat" + i).AddComponent<StatModifierIcon>();
			stat.txtValue = Label(stat.gameObject, "txt");
			stat.imgIcon = Child(stat.gameObject, "img_icon").AddComponent<UISprite>();
		}
		return stats;
	}

	/// <summary>A visual item of the looks' shop: its stats and bought mark, with the shop row's parts.</summary>
	internal static void Dressable(GameObject row)
	{
		ShopDressableItem item = Product<ShopDressableItem>(row);
		item.stats = Stats(row);
		item.purchased = Child(row, "purchased");
	}

	/// <summary>An energy bar of the energy shop: its energy gain, with the shop row's parts.</summary>
	static void EnergyRow(GameObject row)
	{
		ShopEnergyBar bar = row.AddComponent<ShopEnergyBar>();
		StatBoostIcon gain = Child(row, "energy").AddComponent<StatBoostIcon>();
		gain.txtValue = Label(gain.gameObject, "txt");
		gain.imgIcon = Child(gain.gameObject, "img_icon").AddComponent<UISprite>();
		gain.fillSprite = Child(gain.gameObject, "fill").AddComponent<UIFilledSprite>();
		bar.energy = gain.gameObject;
		Parts(row);
		bar.imgIcon = Child(row, "img_icon");
		bar.boxerLevel = Child(row, "lvl");
		bar.price = Child(row, "price");
		bar.btnBuy = Child(row, "ibtn_buy");
	}

	/// <summary>A shop category's button: name and icon.</summary>
	static void CategoryRow(GameObject row)
	{
		ShopCategoryItem item = row.AddComponent<ShopCategoryItem>();
		item.btnSelect = Button(row, "ibtn_select");
		item.txtCategoryName = Label(row, "txt_name").gameObject;
		item.imgIcon = Child(row, "img_icon");
		item.imgIcon.AddComponent<UISprite>();
		row.AddComponent<GrayWidgets>();
	}

	/// <summary>A pack of the credits shop: its amount (paid) or free mark, discounts and the buy button with its price.</summary>
	static void Sku(GameObject row)
	{
		row.AddComponent<VirtualCreditsSku>();
		Child(row, "img_coin2").AddComponent<UISprite>();
		Child(row, "paid").AddComponent<UISprite>();
		Label(row, "paid/txt");
		Child(row, "paid/img_ico_coins");
		Child(row, "free").AddComponent<UISprite>();
		Label(Button(row, "ibtn_redeem"), "text");
		Child(row, "ibtn_redeem/img_icon").AddComponent<UISprite>();
		Label(row, "discount_bucks/txt_value");
		Label(row, "discount_coins/txt_value");
		Child(row, "freepack");
	}

	/// <summary>A tab of the credits shop: a tap tells the shop which (by its name).</summary>
	static GameObject Tab(GameObject shop, string name)
	{
		GameObject tab = Button(shop, name);
		ButtonSendMessageUpward send = tab.AddComponent<ButtonSendMessageUpward>();
		send.messageName = "OnButtonActivated";
		send.include_sender = true;
		return tab;
	}

	/// <summary>The popup (inactive) that gives the gems earned by ads: their amount and the redeem button.</summary>
	static GameObject AdsReward(GameObject root)
	{
		GameObject view = View(root, "dialogs/AdsRewardPopup");
		AdsRewardPopup popup = view.AddComponent<AdsRewardPopup>();
		popup.txtBucks = Label(view, "popup/txt_bucks");
		popup.buttonRedeem = Button(view, "popup/ibtn_redeem").GetComponent<UIImageButtonEx>();
		Child(view, "popup/img_ico_coins");
		Child(view, "popup/img_ico_dollars");
		return view;
	}

	/// <summary>A bonus popup's list, "grid" in its scrolled panel "scroll".</summary>
	static BasicList List(GameObject popup, GameObject prefab)
	{
		BasicList list = Child(Scroll(popup, "scroll"), "grid").AddComponent<BasicList>();
		list.prefab = prefab;
		return list;
	}

	/// <summary>One bonus of a chain: its redeem button, icon, description, check mark and gain stickers.</summary>
	static GameObject Item<T>(GameObject prefabs) where T : BonusItem
	{
		GameObject item = Child(prefabs, typeof(T).Name);
		item.AddComponent<T>();
		item.AddComponent<Animation>();
		Button(item, "ibtn_redeem");
		Child(item, "img_item").AddComponent<UISprite>();
		Label(item, "txt_inviteDescription");
		Child(item, "img_check_ok_bg");
		Child(item, "sticker_coins/img_coins");
		Child(item, "sticker_coins/img_gems");
		Label(item, "sticker_coins/txt_quantity");
		Label(item, "sticker_bucks/txt_quantity");
		return item;
	}

	/// <summary>A counter of the cash panel, on its icon.</summary>
	static CurrencyFx Fx(GameObject icon)
	{
		return new CurrencyFx {
			label = Label(icon, "txt"), particles = icon.AddComponent<ParticleSystem>(),
			source = icon.AddComponent<AudioSource>(), clip = new AudioClip(), maxAnimTime = 1, minAnimTime = 0.5f, lowFrequency = 0.8f,
		};
	}
}
