using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop's jobs through its screens in the menu scene, by taps, against the stand-in server: a boxer
/// (hired from the catalogue) gets an energy bar, the free one after the ads stand-in's video; missing coins are paid in gems once confirmed; coins
/// are bought with gems, paid gems stay unavailable, and a purchase the server can't charge changes
/// nothing. (The fight item is in ChallengesTests, the training boost in TrainingTests, the visual item
/// in BoxersTests.)
/// </summary>
[Collection("Headless")]
public class ShopTests : GameTest
{
	readonly Player player;
	readonly Character boxer;
	readonly int errors;

	public ShopTests()
	{
		player = TestGame.BootPlayer(dataPath);
		boxer = TestGame.HireBoxer();
		CharacterManager.SetCurrent(boxer);
		errors = Debug.ErrorCount;
	}

	static bool BalanceIs(int coins, int gems)
	{
		return PlayerData.Instance.Credits.Coins == coins && PlayerData.Instance.Credits.Gems == gems;
	}

	/// <summary>The row of the screen that shows what match picks, once the screen has listed it (and the row has started).</summary>
	static T Row<T>(string screen, Func<T, bool> match) where T : Component
	{
		T row = null;
		Headless.RunFrames(2);
		Assert.True(TestGame.RunUntil(() => (row = UIManager.Find(screen).GetComponentsInChildren<T>().FirstOrDefault(match)) != null));
		Headless.Step();
		return row;
	}

	/// <summary>The energy shop, opened as the energy bar's plus button opens it: the energy bar's row.</summary>
	static ShopEnergyBar EnergyBar()
	{
		Shorcuts.GoToEnergyShop();
		return Row<ShopEnergyBar>("main/EnergyShop", b => b.product != null && b.product.ID == "LIGHT_I_ENERGYBAR");
	}

	[Fact]
	public void EnergyBarRestoresTheBoxersEnergy()
	{
		int energy = boxer.energy.value;
		TestGame.Tap(EnergyBar().btnBuy);

		Assert.True(TestGame.RunUntil(() => boxer.energy.value == energy + 25));
		Assert.True(BalanceIs(Store.StartCoins - 150, Store.StartGems));
		Assert.Equal(Store.StartCoins - 150, player.Coins);
		Assert.Equal(energy + 25, (int)player.Boxers[0]["energy"]);
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	/// <summary>The energy shop's free bar: its tap plays the stand-in's video, then the bar is given for nothing.</summary>
	[Fact]
	public void AVideoGivesTheFreeEnergyBar()
	{
		int energy = boxer.energy.value;
		Shorcuts.GoToEnergyShop();
		TestGame.Tap(Row<ShopEnergyBar>("main/EnergyShop", b => b.product != null && b.product.IsFree).btnBuy);

		Assert.True(TestGame.RunUntil(() => boxer.energy.value == energy + 25));
		Assert.Equal(energy + 25, (int)player.Boxers[0]["energy"]);
		Assert.True(BalanceIs(Store.StartCoins, Store.StartGems));
		Assert.Equal(Store.StartCoins, player.Coins);
		Assert.False(UIManager.Find("main/EnergyShop/sponsoredBy").activeSelf);
		Assert.False(AdsManager.CanShowTag(AdsManager.TAG_ENERGY));
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	[Fact]
	public void ServerThatCantChargeLeavesThePurchaseUndone()
	{
		player.Coins = 100;
		int energy = boxer.energy.value;
		TestGame.Tap(EnergyBar().btnBuy);

		Assert.True(TestGame.RunUntil(() => UIManager.Instance.dialog.activeSelf));
		Headless.RunFrames(5);
		Assert.Equal(energy, boxer.energy.value);
		Assert.True(BalanceIs(Store.StartCoins, Store.StartGems));
		Assert.Equal(100, player.Coins);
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

			ShopEnergyBar row = EnergyBar();
			TestGame.Tap(row.btnBuy);
			Assert.True(TestGame.RunUntil(() => BalanceIs(Store.StartCoins - 150, Store.StartGems)));
			Assert.Equal(0, Store.Stocks[id]);
			TestGame.Tap(row.btnBuy);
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
		TestGame.Tap(EnergyBar().btnBuy);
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

	/// <summary>The credits shop opened from the cash panel's gems.</summary>
	static void OpenCreditsShop()
	{
		TestGame.Tap(UIManager.Find("TopBar/CashPanel/dollars"));
		Headless.RunFrames(2);
	}

	/// <summary>Past the tutorial (synced on the next run), the credits shop opened from the cash panel's gems, the tab tapped, then the pack's buy button.</summary>
	void BuyPack(string tab, string id)
	{
		player.Tutorial = 15;
		Assert.True(TestGame.Boot(dataPath));
		OpenCreditsShop();
		TestGame.Click(UIManager.Find("main/CreditsShop/" + tab));
		TestGame.Tap(Row<VirtualCreditsSku>("main/CreditsShop", s => s.sku.id == id).transform.Find("ibtn_redeem").gameObject);
	}

	[Fact]
	public void CoinsPackIsPaidWithGems()
	{
		BuyPack("tab_coins", "COINS_PACK_1");

		Assert.True(TestGame.RunUntil(() => BalanceIs(Store.StartCoins + 1000, Store.StartGems - 10)));
		Assert.Equal(Store.StartCoins + 1000, player.Coins);
		Assert.Equal(Store.StartGems - 10, player.Gems);
		Assert.True(TestGame.RunUntil(() => !UIManager.Find("main/CreditsShop").activeSelf));
		Assert.Equal(0, Headless.ExceptionCount);
		Assert.Equal(errors, Debug.ErrorCount);
	}

	/// <summary>The first time the credits shop opens its gems list holds the free pack (Tapjoy's offer wall); a paid pack can't be bought.</summary>
	[Fact]
	public void GemsCantBeBoughtWithMoney()
	{
		BuyPack("tab_bucks", "GEMS_PACK_1");
		Headless.RunFrames(10);
		Assert.Contains(UIManager.Find("main/CreditsShop").GetComponentsInChildren<VirtualCreditsSku>(), s => s.sku.isFree);

		Assert.True(BalanceIs(Store.StartCoins, Store.StartGems));
		Assert.Equal(Store.StartGems, player.Gems);
		Assert.True(UIManager.Instance.dialog.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>The credits shop left and opened again on the gems tab it showed fills that tab's list again, which tells once more that billing is off.</summary>
	[Fact]
	public void TheCreditsShopOpenedAgainOnItsTabFillsItsList()
	{
		player.Tutorial = 15;
		Assert.True(TestGame.Boot(dataPath));
		for (int open = 0; open < 2; open++) {
			OpenCreditsShop();
			Assert.True(UIManager.Find("main/CreditsShop").activeSelf);
			Assert.True(UIManager.Instance.dialog.activeSelf);
			TestGame.Tap(UIManager.Instance.dialog);
			Assert.True(TestGame.RunUntil(() => !UIManager.Instance.dialog.activeSelf));
			TestGame.Click(UIManager.Find("MenuBar/tab_fight"));
			Assert.True(TestGame.RunUntil(() => !UIManager.Find("main/CreditsShop").activeSelf));
		}
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>An ads reward pending (none can be earned here) shows its popup over the credits shop when it opens.</summary>
	[Fact]
	public void PendingAdsRewardShowsItsPopup()
	{
		RewardManager.Instance.AddAdsReward(new VirtualCurrency.Credits(0, 5));
		Shorcuts.GoToCreditsShop("coins");
		Headless.RunFrames(10);

		AdsRewardPopup popup = UIManager.Find("dialogs/AdsRewardPopup").GetComponent<AdsRewardPopup>();
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("5", popup.txtBucks.text);
		Assert.True(popup.buttonRedeem.isEnabled);
		Assert.Equal(0, Headless.ExceptionCount);
	}
}
