// The menu scene's player-to-player market, built in code with the game's classes: the world market
// (WorldMarket: weight tabs and a list of other players' sales), the sell screen (CharacterSell: the
// gym's boxers and sales, 3D stage), its options panel (CharacterSellOptions) and the market screen's
// buttons that open the two screens.
using UnityEngine;
using static BootScene;

public static class MarketScene
{
	public static void Build(GameObject root, MainMenu main)
	{
		// The world market screen gets its tab bar, scroll list, notice and components before
		// WorldMarket, so those parts are in place when WorldMarket starts.
		GameObject world = View(root, "main/MarketBuyWorld");
		// Components start in the order they are added: the tabs and the list before the screen.
		TabBar tabs = WeightTabs(world);
		GameObject worldList = Scroll(world, "ScrollView");
		// The grid's rows are built by WorldRow; the sell list below uses SellRow the same way.
		Rows<UIGrid>(worldList, "Grid", 4, WorldRow);
		Baloon(world, "no_boxers");
		world.AddComponent<ListView>();
		world.AddComponent<BoxerSlotCheck>();
		WorldMarket market = world.AddComponent<WorldMarket>();
		market.tabs = tabs;
		market.scrollView = worldList;
		// The details view is the shared BoxerDetails screen under the root, not a child of the
		// market screen.
		market.detailsView = Child(root, "main/BoxerDetails");

		GameObject sellView = View(root, "main/MarketSell");
		GameObject sellList = Scroll(sellView, "ScrollView");
		Rows<UIGrid>(sellList, "Grid", 4, SellRow);
		BoxerTexture(sellView, "BoxerTexture");
		sellView.AddComponent<ListView>();
		CharacterSell sell = sellView.AddComponent<CharacterSell>();
		sell.scrollView = sellList;
		sell.no_boxers = Baloon(sellView, "no_boxers");
		// The stage uses the camera name that CharacterSell already holds, so CharacterSell has to
		// be added before this call.
		sell.stage = BoxersScene.Stage(sellView, sell.cameraName);
		// The options panel is a separate screen under the root, not a child of the sell screen.
		sell.sellOptionsView = View(root, "main/MarketSellOptions");
		CharacterSellOptions options = sell.sellOptionsView.AddComponent<CharacterSellOptions>();
		options.boxerName = Label(sell.sellOptionsView, "txt_name");
		options.coinsGauge = Child(sell.sellOptionsView, "gauge").AddComponent<IntegerGauge>();
		options.coinsGauge.label = Label(options.coinsGauge.gameObject, "txt_value");
		options.coinsGauge.btnUp = Button(options.coinsGauge.gameObject, "ibtn_up");
		options.coinsGauge.btnDown = Button(options.coinsGauge.gameObject, "ibtn_down");
		OnClick(sell.sellOptionsView, Button(sell.sellOptionsView, "ibtn_confirm"), "OnConfirm");
		options.promoGroup = Child(sell.sellOptionsView, "promos");
		// One child per promotion, in their order; the last (no promotion) is ticked.
		int promos = GameDatabase.Instance.Promotions.Count;
		// With 3 promotions, promo0 to promo2 are made and only promo2 starts ticked; with none,
		// no child is made and nothing is ticked.
		for (int i = 0; i < promos; i++) {
			GameObject promo = Child(options.promoGroup, "promo" + i);
			foreach (string label in new[] { "coins", "gems", "txt_promo" })
				Label(promo, label);
			Child(promo, "check").AddComponent<UICheckbox>().isChecked = i == promos - 1;
			Child(promo, "check").AddComponent<BoxCollider>();
		}

		// Each pair links a button on the market screen to the screen it opens as a panel.
		foreach (var button in new[] { ("ibtn_world", world), ("ibtn_sell", sellView) }) {
			ActivateScreen a = Button(main.market, button.Item1).AddComponent<ActivateScreen>();
			a.target = button.Item2;
			a.screenType = UIManager.OpenMode.Panel;
		}
	}

	static void WorldRow(GameObject row)
	{
		CharacterMarketplaceItem item = row.AddComponent<CharacterMarketplaceItem>();
		item.btnBuy = Button(row, "ibtn_buy");
		item.btnInfo = Button(row, "ibtn_info");
		item.imgHead = Head(row, "img_head");
		item.txtBoxerName = Label(row, "txt_name").gameObject;
		item.txtNick = Label(row, "txt_nick").gameObject;
		item.expired = Label(row, "expired").gameObject;
		item.expired.AddComponent<UISprite>();
		// The field holds the label's parent "timer" object, not the label, so the layout
		// component goes on that parent.
		item.txtTimer = Label(row, "timer/txt_expire").transform.parent.gameObject;
		item.txtTimer.AddComponent<TextRelativeLayout>();
		UILabel time = Label(item.txtTimer, "txt_time");
		// The Timer writes into the label it sits on.
		time.gameObject.AddComponent<Timer>().target = time;
		item.boxerLevel = Level(row);
		item.price = Price(row);
		foreach (string img in new[] { "img_promobronze", "img_promogreen", "img_promoyellow" })
			Child(row, img);
	}

	static void SellRow(GameObject row)
	{
		CharacterSaleItem item = row.AddComponent<CharacterSaleItem>();
		// The sell button is a label's object, given a skinned image button and a collider so it
		// can take presses.
		item.btnSell = Label(row, "ibtn_sell").gameObject;
		item.btnSell.AddComponent<UIImageButtonSkinned>();
		item.btnSell.AddComponent<BoxCollider>();
		item.status = Label(row, "status").gameObject;
		item.saleStatus = Child(row, "sale_status");
		item.txtPromoLabel = Label(row, "txt_promo").gameObject;
		// As in WorldRow, the field keeps the parent "sale_time" object rather than the timer
		// label.
		item.txtSaleTime = Label(row, "sale_time/txt_timer").transform.parent.gameObject;
		item.price = Price(row);
		// These labels are created but not stored in any field of the row.
		foreach (string text in new[] { "txt_name", "txt_nickname", "txt_category", "txt_country" })
			Label(row, text);
		StatsBar(row);
		Belts(row);
		Level(row);
	}
}
