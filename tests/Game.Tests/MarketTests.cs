using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;
using J = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// The world marketplace against the stand-in server, through the menu scene's market screens: a
/// seller's boxer put on sale from the sell screen, bought by a second device on the world market, then
/// collected or taken back by the seller; the friend's gym; the sell hint.
/// </summary>
[Collection("Headless")]
public class MarketTests : GameTest
{
	static CharacterManager Characters { get { return CharacterManager.Instance; } }

	/// <summary>
	/// Boots a device; a player without boxers gets that many LIGHT boxers on the server (what hiring
	/// leaves), synced as the boot does. The market is unlocked as FeatureUnlockedDialog does.
	/// </summary>
	static Player Boot(string path, int boxers)
	{
		Player p = TestGame.BootPlayer(path);
		if (p.Boxers.Count == 0 && boxers > 0)
		{
			for (int i = 0; i < boxers; i++)
				p.Boxers.Add(new J
				{
					["id"] = p.Id + "_b" + i, ["name"] = "Boxer" + i, ["alias"] = "Alias" + i, ["weight"] = "LIGHT", ["nation"] = "USA", ["on_sale"] = false,
					["user"] = p.Id.ToString(), ["genCode"] = "00000000-00000000-32-303030-000000-FFFFFF", ["energy"] = 100,
					["level.xp"] = 700, ["training.xp"] = 0, ["stats.name"] = new[] { "agility" }, ["stats.xp"] = new[] { 50 },
					["career"] = new J { ["totalWins"] = 0, ["totalLosses"] = 0, ["totalWinsKO"] = 0, ["totalLossesKO"] = 0, ["totalRounds"] = 0, ["totalCoins"] = 0, ["totalGems"] = 0, ["tournamentWins"] = 0, ["belts"] = new string[0] },
				});
			TestGame.SyncBoxers(boxers);
		}
		PlayerData.Instance.Features.Synchronize(GameFeature.MARKET);
		Assert.True(TestGame.RunUntil(() => (p.Locks & 1 << (int)GameFeature.MARKET) != 0));
		return p;
	}

	/// <summary>Opens the market tab, then the screen behind that button of it.</summary>
	static GameObject Open(string button, string view)
	{
		MainMenu.GetInstance().GoToMarket();
		MainMenu.GetInstance().market.transform.Find(button).SendMessage("OnClick");
		Headless.RunFrames(2);
		Assert.True(UIManager.Find(view).activeSelf);
		return UIManager.Find(view);
	}

	/// <summary>The sell screen's row of that boxer or sale (the sale list and the gym list are one).</summary>
	static CharacterSaleItem SellRow(Func<CharacterOnSale, bool> which)
	{
		return Open("ibtn_sell", "main/MarketSell").GetComponentsInChildren<CharacterSaleItem>().First(i => i.item != null && which(i.item));
	}

	/// <summary>The world market's first row of a sale, once the screen has listed it.</summary>
	static CharacterMarketplaceItem WorldRow()
	{
		GameObject world = Open("ibtn_world", "main/MarketBuyWorld");
		CharacterMarketplaceItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = world.GetComponentsInChildren<CharacterMarketplaceItem>().FirstOrDefault(i => i.item != null)) != null));
		return row;
	}

	/// <summary>
	/// Puts the gym's second boxer (the first is the active one, not offered) on sale from the sell screen: a tap on the
	/// promotion of that index (the last, no promotion, is ticked already), on confirm, then on the dialog's OK.
	/// </summary>
	static void Sell(int promotion)
	{
		int count = Characters.Characters.Count;
		Character boxer = Characters.Characters.Get(1);
		CharacterSaleItem row = SellRow(s => s.character == boxer);
		var (shown, held) = TestGame.Stats(row.transform, boxer);
		Assert.Equal(held, shown);
		row.btnSell.SendMessage("OnClick");
		GameObject options = UIManager.Find("main/MarketSellOptions");
		Headless.RunFrames(2);
		UICheckbox check = options.GetComponentsInChildren<UICheckbox>()[promotion];
		if (!check.isChecked)
			TestGame.Click(check.gameObject);
		Assert.True(check.isChecked);
		TestGame.Tap(options.transform.Find("ibtn_confirm").gameObject);
		TestGame.Confirm();
		Assert.True(TestGame.RunUntil(() => Characters.Sales.Count == 1 && !options.activeSelf));
		Assert.Equal(count - 1, Characters.Characters.Count);
	}

	[Fact]
	public void SoldBoxerIsBoughtByAnotherPlayerAndCollected()
	{
		int errors = Debug.ErrorCount;
		Player p = Boot(dataPath, 2);
		SellPromotion promo = GameDatabase.Instance.Promotions[1];
		int coins = p.Coins;
		Sell(1);
		J sale = p.Sales.Single();
		Assert.Equal(Characters.Sales.GetAtIndex(0).saleId, sale["id"]);
		Assert.Equal(GameDatabase.Instance.Configuration.sellMinCoins, sale["coins"]);
		Assert.Equal(promo.id, sale["promoCode"]);
		Assert.Equal(coins - promo.price.coins, p.Coins);
		Assert.Equal(p.Coins, PlayerData.Instance.Credits.Coins);
		// The seller's own sale isn't listed to them: the world market shows none.
		GameObject world = Open("ibtn_world", "main/MarketBuyWorld");
		Assert.True(TestGame.RunUntil(() => world.transform.Find("no_boxers").gameObject.activeSelf));
		Headless.RunFrames(30);
		Assert.Equal(0, Headless.ExceptionCount);

		// The second device finds it on the world market's first weight tab and buys it.
		Player b = Boot(otherPath, 0);
		int buyerCoins = b.Coins;
		CharacterMarketplaceItem row = WorldRow();
		Assert.Equal(sale["id"], row.item.id);
		row.btnBuy.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => Characters.Characters.Count == 1));
		Assert.True(row.item.hired);
		Assert.True((bool)sale["sold"]);
		Assert.Equal(buyerCoins - (int)sale["coins"], b.Coins);
		Assert.Equal(b.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Single(b.Boxers);

		// The seller's next run finds the sale sold and collects the coins.
		Boot(dataPath, 2);
		coins = p.Coins;
		SellRow(s => s.IsSold).btnSell.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => Characters.Sales.Count == 0));
		Assert.Empty(p.Sales);
		Assert.Single(p.Boxers);
		Assert.Equal(coins + (int)sale["coins"], p.Coins);
		Assert.Equal(p.Coins, PlayerData.Instance.Credits.Coins);
		// The stage shows the boxer left once its fade is over.
		Headless.RunFrames(30);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void ExpiredSaleIsReportedAndTakenBack()
	{
		int errors = Debug.ErrorCount;
		Player p = Boot(dataPath, 2);
		Sell(GameDatabase.Instance.Promotions.Count - 1);
		p.Sales[0]["endDate"] = Store.Time(DateTime.UtcNow.AddMinutes(-1));
		CharacterOnSale sale = Characters.Sales.GetAtIndex(0);
		sale.timer.ExpireNow(ChallengeClient.Now);
		Assert.True(TestGame.RunUntil(() => !sale.IsActive));

		SellRow(s => s == sale).btnSell.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => Characters.Sales.Count == 0));
		Assert.Equal(2, Characters.Characters.Count);
		Assert.Empty(p.Sales);
		Assert.DoesNotContain(p.Boxers, x => (bool)x["on_sale"]);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void BuyingASaleSoldMeanwhileMarksItSold()
	{
		int errors = Debug.ErrorCount;
		Player p = Boot(dataPath, 2);
		Sell(GameDatabase.Instance.Promotions.Count - 1);
		Player b = Boot(otherPath, 0);
		int coins = b.Coins;
		CharacterMarketplaceItem row = WorldRow();
		// Another player buys it first.
		p.Sales[0]["sold"] = true;
		row.btnBuy.SendMessage("OnClick");
		Assert.True(TestGame.RunUntil(() => row.item.sold));
		Assert.True(UIManager.Instance.dialog.activeSelf);
		Assert.Equal(0, Characters.Characters.Count);
		Assert.Equal(coins, b.Coins);
		Assert.Equal(coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void FriendGymListsTheFriendsBoxersNotOnSale()
	{
		int errors = Debug.ErrorCount;
		Player friend = Boot(dataPath, 3);
		Sell(GameDatabase.Instance.Promotions.Count - 1);
		friend.FbUserId = "fb_friend";
		Boot(otherPath, 0);

		// The friend's gym screen as FriendListController opens it, with the friend in the context.
		GameObject view = UIManager.Find("main/FriendGym");
		FriendCharactersList gym = view.GetComponent<FriendCharactersList>();
		UIManager.Context.SetObject("Friends/Selected", new FbUserInfo { fbUserId = friend.FbUserId, name = "Friend" });
		UIManager.ShowView(view, UIManager.OpenMode.Panel);

		Assert.True(TestGame.RunUntil(() => gym.listAdapter != null && gym.listAdapter.Count == 2));
		Assert.Equal(friend.Boxers.Where(x => !(bool)x["on_sale"]).Select(x => x["id"]), gym.listAdapter.Select(c => (object)c.id));
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void SellHintLeadsToTheMarket()
	{
		int errors = Debug.ErrorCount;
		Boot(dataPath, 3);
		Assert.Equal(GameDatabase.Instance.Configuration.hintSellMinCount, Characters.Characters.Count);
		Assert.True(Characters.Characters.Get(0).level > GameDatabase.Instance.Configuration.hintSellMinLevel);
		MainMenu.GetInstance().GoToMainPage();
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.dialog.GetComponent<UIDialog>().text.text == TextManager.GetText("HINT_SELL_BOXER")));
		TestGame.Confirm();
		Assert.True(TestGame.RunUntil(() => MainMenu.GetInstance().market.activeSelf));
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}
}
