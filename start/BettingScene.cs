// The menu scene's betting, built in code with the game's classes: the list of the set's matches
// (BettingList), the details screen that takes the bet and loads the match (BettingDetails with its
// gauge popup and MatchLoader), the results screen (BettingResults), the main page's betting button
// (BettingScreenSelector, locked until GameFeature.BETTING) and the quick-skip dialog.
using UnityEngine;
using static BootScene;

public static class BettingScene
{
	/// <summary>Matches a set holds on the stand-in server: the list's prebuilt items.</summary>
	const int Matches = 3;

	public static void Build(GameObject root, MainMenu main)
	{
		GameObject details = View(root, "main/BettingDetails");
		BettingDetails d = details.AddComponent<BettingDetails>();
		d.fighter1 = Fighter(details, "fighter1");
		d.fighter2 = Fighter(details, "fighter2");
		d.btnBet1 = Button(d.fighter1, "ibtn_bet");
		d.btnBet2 = Button(d.fighter2, "ibtn_bet");
		d.btnInfo1 = Button(d.fighter1, "ibtn_info");
		d.btnInfo2 = Button(d.fighter2, "ibtn_info");
		d.betPopup = Child(details, "BetPopup");
		Label(d.betPopup, "txt_quota");
		IntegerGauge gauge = Child(d.betPopup, "gauge").AddComponent<IntegerGauge>();
		gauge.label = Label(gauge.gameObject, "txt_value");
		gauge.btnUp = Button(gauge.gameObject, "ibtn_up");
		gauge.btnDown = Button(gauge.gameObject, "ibtn_down");
		// The popup's fight button confirms the bet; the running bet's one loads its match.
		OnClick(details, Button(d.betPopup, "ibtn_fight"), "OnConfirmBet");
		d.currentBet = Child(details, "CurrentBet");
		Label(d.currentBet, "txt_quotaValue");
		OnClick(details, Button(d.currentBet, "ibtn_fight"), "OnFight");
		d.btnClose = Button(details, "ANCHOR_R/ibtn_close");
		d.boxerView = View(root, "main/BettingBoxerView");
		foreach (string q in new[] { "txt_quota1", "txt_quota2" })
			Label(root, "main/QuotaMarkers/" + q);
		details.AddComponent<MatchLoader>();

		GameObject listView = View(root, "main/Betting");
		GameObject scroll = Scroll(listView, "ScrollView");
		scroll.AddComponent<BoxCollider>();
		GameObject grid = Child(scroll, "Grid");
		grid.AddComponent<UIGrid>();
		grid.AddComponent<UICenterOnChild>();
		for (int i = 0; i < Matches; i++) {
			GameObject row = Child(grid, "Item" + i);
			BettingListItem item = row.AddComponent<BettingListItem>();
			item.fighter1 = Fighter(row, "fighter1");
			item.fighter2 = Fighter(row, "fighter2");
			item.btnBet = Button(row, "ibtn_bet");
		}
		BettingList list = listView.AddComponent<BettingList>();
		list.scrollView = scroll;
		list.betDetails = details;

		GameObject resultsView = View(root, "main/BettingResults");
		BettingResults r = resultsView.AddComponent<BettingResults>();
		r.btnProceed = Button(resultsView, "ibtn_proceed");
		r.btnRedeem = Button(resultsView, "ibtn_redeem");
		r.figher1 = Child(resultsView, "fighter1");
		r.figher2 = Child(resultsView, "fighter2");
		foreach (GameObject f in new[] { r.figher1, r.figher2 })
			Label(f, "txt_name");
		r.figher1Head = Head(resultsView, "head1");
		r.figher2Head = Head(resultsView, "head2");
		r.wonCoins = Label(resultsView, "txt_coins").gameObject;
		r.txtPageTitle = Label(resultsView, "txt_pageTitle").gameObject;
		r.txtTitle = Label(resultsView, "txt_title").gameObject;
		r.txtResult = Label(resultsView, "txt_result").gameObject;
		PlayBonusAnimation bonus = resultsView.AddComponent<PlayBonusAnimation>();
		bonus.spawnPosition = r.wonCoins.transform;
		bonus.endPosition = Child(root, "TopBar/CashPanel/coins").transform;
		bonus.target = Child(root, "TopBar/CashPanel");

		GameObject button = Button(main.mainPage, "ibtn_betting");
		BettingScreenSelector selector = button.AddComponent<BettingScreenSelector>();
		selector.target = listView;
		selector.screenType = UIManager.OpenMode.Panel;
		selector.bettingDetails = details;
		selector.bettingResults = resultsView;
		FeatureLockCondition lockCondition = button.AddComponent<FeatureLockCondition>();
		lockCondition.feature = GameFeature.BETTING;
		lockCondition.imgLock = Child(button, "img_lock").AddComponent<UISprite>();

		// The quick-skip dialog that offers a new set before the wait is over.
		GameObject skip = Child(root, "dialogs/QuickSkipDialog");
		QuickSkipDialog quick = skip.AddComponent<QuickSkipDialog>();
		quick.btnSkip = Button(skip, "Skip");
		quick.btnReduce = Button(skip, "Reduce");
		quick.btnCancel = Button(skip, "ibtn_cancel");
		quick.text = Label(skip, "txt_message");
		quick.time = Label(skip, "txt_time");
		quick.cost = Label(skip, "Skip/txt_cost");
		quick.skipText = Label(skip, "Skip/txt_skip");
		quick.reductionText = Label(skip, "Reduce/txt_reduce");
	}

	/// <summary>A boxer's panel: name, nickname, quote, level bar and head picture.</summary>
	static GameObject Fighter(GameObject parent, string path)
	{
		GameObject f = Child(parent, path);
		foreach (string l in new[] { "txt_name", "txt_nick", "txt_quota" })
			Label(f, l);
		Child(f, "level").AddComponent<LevelBar>().value = Label(f, "level/txt_level");
		Head(f, "head");
		return f;
	}

	/// <summary>A boxer's head picture with its winner mark.</summary>
	static GameObject Head(GameObject parent, string path)
	{
		GameObject head = Child(parent, path);
		BootScene.Head(head, "texture");
		Child(head, "winner");
		return head;
	}
}
