using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop's jobs through its screens against the stand-in server: a boxer (hired from the catalogue)
/// gets an energy bar, a fight item and a training boost; missing coins are paid in gems once confirmed;
/// coins are bought with gems, paid gems stay unavailable, and a purchase the server can't charge
/// changes nothing.
/// </summary>
[Collection("Headless")]
public class ShopTests : GameTest
{
	readonly Player player;
	readonly Character boxer;
	readonly GameObject prefabs = new GameObject("prefabs");
	readonly int errors;

	public ShopTests()
	{
		player = TestGame.BootPlayer(dataPath);
		boxer = TestGame.HireBoxer();
		CharacterManager.SetCurrent(boxer);
		prefabs.SetActive(false);
		errors = Debug.ErrorCount;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static bool BalanceIs(int coins, int gems)
	{
		return PlayerData.Instance.Credits.Coins == coins && PlayerData.Instance.Credits.Gems == gems;
	}

	EnergyShop OpenEnergyShop()
	{
		EnergyShop shop = new GameObject("EnergyShop").AddComponent<EnergyShop>();
		shop.scrollList = Child(prefabs, "list").AddComponent<UIArrayListWrapped>();
		shop.txtPageTitle = Child(shop.gameObject, "title").AddComponent<UILabel>().gameObject;
		shop.sponsoredBy = Child(shop.gameObject, "sponsored");
		Headless.RunFrames(2);
		return shop;
	}

	/// <summary>The energy bar's buy button, as the screen's list shows it.</summary>
	void BuyEnergyBar(EnergyShop shop)
	{
		ShopEnergyBar bar = Child(prefabs, "bar").AddComponent<ShopEnergyBar>();
		bar.RefreshData(GameDatabase.Instance.ShopDB.GetProductById("LIGHT_I_ENERGYBAR"));
		shop.SendMessage("OnBuyItem", bar);
	}

	[Fact]
	public void EnergyBarRestoresTheBoxersEnergy()
	{
		int energy = boxer.energy.value;
		BuyEnergyBar(OpenEnergyShop());

		Assert.True(TestGame.RunUntil(() => boxer.energy.value == energy + 25));
		Assert.True(BalanceIs(Store.StartCoins - 150, Store.StartGems));
		Assert.Equal(Store.StartCoins - 150, player.Coins);
		Assert.Equal(energy + 25, (int)player.Boxers[0]["energy"]);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void ServerThatCantChargeLeavesThePurchaseUndone()
	{
		player.Coins = 100;
		int energy = boxer.energy.value;
		BuyEnergyBar(OpenEnergyShop());

		Assert.True(TestGame.RunUntil(() => UIManager.Instance.dialog.activeSelf));
		Headless.RunFrames(5);
		Assert.Equal(energy, boxer.energy.value);
		Assert.True(BalanceIs(Store.StartCoins, Store.StartGems));
		Assert.Equal(100, player.Coins);
	}

	/// <summary>A shop list's item prefab: icon, buy button, price, sponsored mark, flash.</summary>
	T Item<T>() where T : ShopBaseItem
	{
		T item = Child(prefabs, "item").AddComponent<T>();
		item.imgIcon = Child(item.gameObject, "img").AddComponent<UISprite>().gameObject;
		item.btnBuy = Child(item.gameObject, "btn");
		item.btnBuy.AddComponent<BoxCollider>();
		Child(item.btnBuy, "txt").AddComponent<UILabel>();
		item.price = Child(item.gameObject, "price");
		Child(Child(item.price, "coins"), "txt_coins").AddComponent<UILabel>();
		Child(Child(item.price, "dollars"), "txt_dollars").AddComponent<UILabel>();
		Child(item.gameObject, "sponsored");
		Child(item.gameObject, "flash").AddComponent<TweenAlpha>();
		return item;
	}

	/// <summary>A shop screen's scrolled list view.</summary>
	static GameObject List(GameObject screen)
	{
		GameObject list = Child(screen, "list");
		list.AddComponent<UIPanel>();
		list.AddComponent<UIDraggablePanel>();
		Child(list, "grid").AddComponent<BasicList>();
		return list;
	}

	/// <summary>Presses the buy button of the list's item, once the screen has listed it.</summary>
	static void Buy(GameObject list)
	{
		Assert.True(TestGame.RunUntil(() => list.GetComponentInChildren<ShopBaseItem>() != null));
		TestGame.Tap(list.GetComponentInChildren<ShopBaseItem>().btnBuy);
	}

	[Fact]
	public void LimitedStockIsSyncedAndASoldOutItemRefused()
	{
		const string id = "LIGHT_I_ENERGYBAR";
		Store.Stocks[id] = 1;
		try {
			ShopProductProxy bar = GameDatabase.Instance.ShopDB.GetProductById(id);
			bool synced = false;
			GameDatabase.Instance.ShopDB.Synchronize().OnComplete += c => synced = true;
			Assert.True(TestGame.RunUntil(() => synced));
			bar.UpdateItemStatus(ChallengeClient.Now);
			Assert.Equal(1, bar.Stock);

			EnergyShop shop = OpenEnergyShop();
			BuyEnergyBar(shop);
			Assert.True(TestGame.RunUntil(() => BalanceIs(Store.StartCoins - 150, Store.StartGems)));
			Assert.Equal(0, Store.Stocks[id]);
			BuyEnergyBar(shop);
			Assert.True(TestGame.RunUntil(() => UIManager.Instance.dialog.activeSelf));
			Headless.RunFrames(5);
			Assert.True(BalanceIs(Store.StartCoins - 150, Store.StartGems));
			Assert.Equal(Store.StartCoins - 150, player.Coins);
		}
		finally {
			Store.Stocks.Remove(id);
		}
	}

	[Fact]
	public void MissingCoinsArePaidInGemsOnceConfirmed()
	{
		player.Coins = 100;
		PlayerData.Instance.Credits.Initialize(100, Store.StartGems);
		int energy = boxer.energy.value;
		BuyEnergyBar(OpenEnergyShop());
		GameObject dialog = UIManager.Find("dialogs/MissingCoinsDialog");
		Assert.True(dialog.activeSelf);
		Headless.RunFrames(1);
		GameObject ok = dialog.transform.Find("ibtn_ok").gameObject;
		TestGame.Tap(ok);

		Assert.True(TestGame.RunUntil(() => boxer.energy.value == energy + 25));
		int gems = VirtualCurrency.ConvertCoinsToGems(50);
		Assert.True(BalanceIs(0, Store.StartGems - gems));
		Assert.Equal(0, player.Coins);
		Assert.Equal(Store.StartGems - gems, player.Gems);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void FightItemGoesToTheBoxer()
	{
		UIManager.Context.SetString("Shop/Category", "ICC_KO");
		GameObject screen = new GameObject("FightShop");
		screen.SetActive(false);
		ShopProductListController shop = screen.AddComponent<ShopProductListController>();
		shop.listView = List(screen);
		shop.txtPageTitle = Child(screen, "title").AddComponent<UILabel>().gameObject;
		shop.collectEnergyRestore = Item<ShopBaseItem>().gameObject;
		screen.SetActive(true);
		Buy(shop.listView);
		Assert.True(TestGame.RunUntil(() => boxer.items.Count == 1));
		Assert.Equal("LIGHT_C_KORESTORE", boxer.items[0]);
		Assert.True(BalanceIs(Store.StartCoins - 300, Store.StartGems));
		Assert.Equal(Store.StartCoins - 300, player.Coins);
		Assert.Equal("LIGHT_C_KORESTORE", Assert.Single((List<object>)player.Boxers[0]["fight_items"]));
		Assert.Equal(1, PlayerData.Instance.Stats[PlayerStats.Field.totalEquipFight]);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void TrainingBoostIsAddedToTheTraining()
	{
		ShopTrainingBoost item = Item<ShopTrainingBoost>();
		item.gameObject.AddComponent<GrayWidgets>();
		item.stats = Child(item.gameObject, "stats");
		for (int i = 0; i < 5; i++) {
			StatModifierIcon stat = Child(item.stats, "stat" + i).AddComponent<StatModifierIcon>();
			stat.txtValue = Child(stat.gameObject, "txt").AddComponent<UILabel>();
			stat.imgIcon = Child(stat.gameObject, "img_icon").AddComponent<UISprite>();
		}
		UIManager.Context.SetString("Training/Activity/TrainingCat", "CAT_TR_GYM");
		UIManager.Context.SetString("Training/Activity/TrainingId", "LIGHT_ROPE");
		GameObject screen = new GameObject("BoostShop");
		screen.SetActive(false);
		BoostShopController shop = screen.AddComponent<BoostShopController>();
		shop.listView = List(screen);
		shop.txtPageTitle = Child(screen, "title").AddComponent<UILabel>().gameObject;
		shop.trainingBoost = item.gameObject;
		screen.SetActive(true);
		Buy(shop.listView);

		Assert.True(TestGame.RunUntil(() => boxer.GetTrainingBoost("LIGHT_ROPE") != null));
		Assert.Equal(25, boxer.GetTrainingBoost("LIGHT_ROPE").GetBoost("attack"));
		// The drink's 100 coins, times the boost multiplier of the boxer's training level.
		int price = 100 * GameDatabase.Instance.TrainingMultipliers.GetBoostMultiplier(boxer.Weight, boxer.trainingLevel) / 100;
		Assert.True(BalanceIs(Store.StartCoins - price, Store.StartGems));
		Assert.Equal(Store.StartCoins - price, player.Coins);
		Assert.Equal(25, ((Dictionary<string, object>)((Dictionary<string, object>)player.Boxers[0]["training_boosts"])["LIGHT_ROPE"])["attack"]);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	/// <summary>The menu's credits shop, opened on the currency's tab as the cash panel opens it.</summary>
	static CreditsShop OpenCreditsShop(string currency)
	{
		Shorcuts.GoToCreditsShop(currency);
		Headless.RunFrames(2);
		return UIManager.Find("main/CreditsShop").GetComponent<CreditsShop>();
	}

	/// <summary>A pack's buy button, as the shop's list shows it.</summary>
	static void BuyPack(CreditsShop shop, string id, GameObject prefabs)
	{
		VirtualCreditsSku sku = Child(prefabs, "sku").AddComponent<VirtualCreditsSku>();
		Child(Child(sku.gameObject, "paid"), "img_ico_coins");
		sku.RefreshData(GameDatabase.Instance.CreditsShopCatalog.bucksPacks.Concat(GameDatabase.Instance.CreditsShopCatalog.coinsPacks).First(p => p.id == id));
		shop.SendMessage("OnBuyCreditSku", sku);
	}

	[Fact]
	public void CoinsPackIsPaidWithGems()
	{
		BuyPack(OpenCreditsShop("coins"), "COINS_PACK_1", prefabs);

		Assert.True(TestGame.RunUntil(() => BalanceIs(Store.StartCoins + 1000, Store.StartGems - 10)));
		Assert.Equal(Store.StartCoins + 1000, player.Coins);
		Assert.Equal(Store.StartGems - 10, player.Gems);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void GemsCantBeBoughtWithMoney()
	{
		BuyPack(OpenCreditsShop("gems"), "GEMS_PACK_1", prefabs);
		Headless.RunFrames(10);

		Assert.True(BalanceIs(Store.StartCoins, Store.StartGems));
		Assert.Equal(Store.StartGems, player.Gems);
		Assert.True(UIManager.Instance.dialog.activeSelf);
	}
}
