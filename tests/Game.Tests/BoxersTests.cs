using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// The gym's boxers against the stand-in server: hiring from the catalogue market (the tutorial's
/// first boxer, then a paid offer with a picked nation, its missing coins paid in gems) through the
/// market screen and its edit popup as the start builds them, choosing the current boxer and buying
/// the next gym slot in the roster, and healing an injured boxer through the quick-skip dialog (a
/// video, then gems); equipping an owned glove from its row and upgrading it from the looks screen; a
/// boxer's details; and another user's gym.
/// </summary>
[Collection("Headless")]
public class BoxersTests : GameTest
{
	/// <summary>The roster (the boxers screen) opened; its first row whose boxer matches.</summary>
	static CharacterSelectionItem Roster(Func<BoxerData, bool> which)
	{
		MainMenu.GetInstance().GoToBoxers();
		CharacterSelectionItem item = null;
		Assert.True(TestGame.RunUntil(() => (item = MainMenu.GetInstance().boxers.GetComponentsInChildren<CharacterSelectionItem>().FirstOrDefault(i => i.data != null && which(i.data))) != null));
		return item;
	}

	static LocalMarket OpenMarket()
	{
		MainMenu.GetInstance().GoToMarket();
		LocalMarket market = MainMenu.GetInstance().market.GetComponent<LocalMarket>();
		Assert.True(TestGame.RunUntil(() => market.scrollView.GetComponentsInChildren<CharacterBaseShopItem>().Any(i => i.product != null)));
		return market;
	}

	/// <summary>Taps buy on the offer of that template (by the row's button), then confirm in the edit popup.</summary>
	static BoxerEditPopup Hire(LocalMarket market, Func<CharacterBase, bool> offer)
	{
		CharacterBaseShopItem row = market.scrollView.GetComponentsInChildren<CharacterBaseShopItem>().First(i => i.product != null && offer(i.product));
		TestGame.Tap(row.btnBuy);
		BoxerEditPopup popup = market.boxerEditPopup.GetComponent<BoxerEditPopup>();
		Assert.True(popup.gameObject.activeSelf);
		Headless.Step();
		TestGame.Tap(popup.btnConfirm);
		return popup;
	}

	[Fact]
	public void TheTutorialHiresTheFirstBoxerFromTheMarket()
	{
		Player p = TestGame.BootPlayer(dataPath);
		int coins = p.Coins;
		LocalMarket market = OpenMarket();
		Assert.True(Tutorial.Instance.MainTutorial.IsPhase(TutorialPhase.Step4_ArrowMarket));
		BoxerEditPopup popup = Hire(market, b => b.tutorial);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));

		Character boxer = CharacterManager.CurrentCharacter();
		J stored = p.Boxers.Single();
		Assert.Equal(stored["id"], boxer.id);
		Assert.Equal(popup.nameInput.text, stored["name"]);
		Assert.Equal(boxer.Name, popup.nameInput.text);
		Assert.Equal(stored["weight"], boxer.Weight);
		Assert.Equal(stored["level.xp"], boxer.levelXp);
		Assert.Equal(boxer.energy.maxValue, boxer.energy.value);
		Assert.Equal(coins, p.Coins);
		Assert.False(popup.gameObject.activeSelf);
		// The tutorial goes on in the roster, which shows the new boxer.
		Assert.Equal("Boxers", UIManager.Instance.CurrentPanel);
		Assert.True(TestGame.RunUntil(() => Tutorial.Instance.MainTutorial.IsPhase(TutorialPhase.Step7_PopupTutGym7)));
		Assert.Same(boxer, MainMenu.GetInstance().boxers.GetComponentsInChildren<CharacterSelectionItem>()[0].data.character);
		Assert.Equal(1, PlayerData.Instance.Stats[PlayerStats.Field.totalMarketBaseBuy]);
		Assert.Equal(0, Headless.ExceptionCount);

		// The next run syncs the same boxer from /me/characters.
		TestGame.BootPlayer(dataPath);
		Assert.Equal(stored["id"], CharacterManager.Instance.Characters.Get(0).id);
		Assert.Equal(boxer.GetStat("attack").baseXp, CharacterManager.Instance.Characters.Get(0).GetStat("attack").baseXp);
	}

	[Fact]
	public void AfterTheTutorialTheMarketHiresAnOfferWithAPickedNationPayingMissingCoinsInGems()
	{
		Player p = TestGame.BootPlayer(dataPath);
		p.Tutorial = 15;
		p.Coins = 1000;
		p.Gems = 20;
		TestGame.BootPlayer(dataPath);
		LocalMarket market = OpenMarket();
		Assert.Equal(p.Market.Count(o => o["templateId"].ToString().StartsWith("BOX_L")), CharacterManager.Instance.BaseMarketplace.GetCharactersByCategory("LIGHT", false).Count);
		CharacterBaseShopItem row = market.scrollView.GetComponentsInChildren<CharacterBaseShopItem>().First(i => i.product != null && i.product.price.coins > 1000);
		CharacterBase offer = row.product;
		int gems = 20 - offer.price.gems - VirtualCurrency.ConvertCoinsToGems(offer.price.coins - 1000);
		TestGame.Tap(row.btnBuy);
		// The missing coins are paid in gems once the conversion dialog is confirmed.
		GameObject dialog = UIManager.Find("dialogs/MissingCoinsDialog");
		Assert.True(dialog.activeSelf);
		Headless.RunFrames(1);
		TestGame.Tap(dialog.transform.Find("ibtn_ok").gameObject);
		BoxerEditPopup popup = market.boxerEditPopup.GetComponent<BoxerEditPopup>();
		Assert.True(TestGame.RunUntil(() => popup.gameObject.activeSelf));
		Headless.Step();
		// The nation picker opens on a tap; a tap on its third row picks that nation and closes it.
		NationPicker picker = popup.nationPicker;
		Assert.False(picker.popup.activeSelf);
		TestGame.Click(picker.gameObject, 2);
		Transform nationRow = picker.listView.GetChild(2);
		Nation nation = GameDatabase.Instance.Nations[2];
		Assert.Equal(nation.icon, nationRow.GetComponent<UISprite>().spriteName);
		UICamera.currentTouch.pos = nationRow.position;
		TestGame.Tap(picker.popup);
		Assert.False(picker.popup.activeSelf);
		Assert.Same(nation, picker.Current);
		TestGame.Tap(popup.btnConfirm);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));

		Assert.True(offer.hired);
		Assert.DoesNotContain(p.Market, o => (string)o["id"] == offer.id);
		Assert.Equal(0, p.Coins);
		Assert.Equal(gems, p.Gems);
		Assert.True(TestGame.RunUntil(() => PlayerData.Instance.Credits.Gems == gems));
		Assert.Equal(0, PlayerData.Instance.Credits.Coins);
		Assert.Equal("BOX_L1", offer.templateId);
		Assert.Equal(p.Boxers.Single()["id"], CharacterManager.Instance.Characters.Get(0).id);
		Assert.Equal(nation.id, p.Boxers.Single()["nation"]);
		Assert.Equal(nation.id, CharacterManager.Instance.Characters.Get(0).Nation);
		Assert.Equal("Market", UIManager.Instance.CurrentPanel);
		// The stage shows the offer in the middle of the list once its fade is over.
		Headless.RunFrames(30);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void SelectingAnotherBoxerInTheRosterMakesItCurrent()
	{
		Player p = TestGame.BootPlayer(dataPath);
		Hire(OpenMarket(), b => b.tutorial);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));
		p.Tutorial = 15;
		TestGame.BootPlayer(dataPath);
		Hire(OpenMarket(), b => b.price.coins > 0);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 2));
		Character second = CharacterManager.Instance.Characters.Get(1);
		Assert.NotSame(second, CharacterManager.CurrentCharacter());

		CharacterSelectionItem item = Roster(d => d.character == second);
		TestGame.Tap(item.fullSlot.Find("ibtn_equip").gameObject);

		Assert.Same(second, CharacterManager.CurrentCharacter());
		Assert.StartsWith(second.Name, UIManager.Find("TopBar/StatusBar/txt_name").GetComponent<UILabel>().text);
		Assert.True(item.data.current);
		Assert.Equal(second.id, PlayerData.Instance.LocalData.GetString("CurrentBoxer"));
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>
	/// The top bar: the Boxers tab shows the current boxer's bar (name, energy, level, stats), the fight tab the gym's;
	/// the roster's row shows the boxer's stats.
	/// </summary>
	[Fact]
	public void TheBoxersTabShowsTheCurrentBoxersBarAndItsDetailsTheirStats()
	{
		TestGame.BootPastTutorial(dataPath);
		Character boxer = CharacterManager.CurrentCharacter();
		Transform bar = UIManager.Find("TopBar/StatusBar").transform, gym = UIManager.Find("TopBar/GymBar").transform;
		TestGame.Click(UIManager.Find("MenuBar/tab_boxers"), 3);
		Assert.True(bar.gameObject.activeSelf && !gym.gameObject.activeSelf);
		Assert.Equal("Sam Stone \"Rock\"", bar.Find("txt_name").GetComponent<UILabel>().text);
		Assert.Equal(boxer.energy.value.ToString(), bar.Find("EnergyBar/txt_boxer_energy").GetComponent<UILabel>().text);
		Assert.Equal(boxer.GetLevel().value.ToString(), bar.Find("level/value").GetComponent<UILabel>().text);
		var (shown, held) = TestGame.Stats(bar, boxer);
		Assert.Equal(held, shown);

		CharacterSelectionItem row = Roster(d => d.current);
		TestGame.Tap(row.fullSlot.Find("ibtn_stat").gameObject);
		(shown, held) = TestGame.Stats(row.fullSlot.Find("boxer_info"), boxer);
		Assert.Equal(held, shown);
		TestGame.Click(UIManager.Find("MenuBar/tab_fight"), 3);
		Assert.True(gym.gameObject.activeSelf && !bar.gameObject.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void TheServerRefusesAHireThePlayerCanNoLongerPay()
	{
		Player p = TestGame.BootPlayer(dataPath);
		p.Tutorial = 15;
		TestGame.BootPlayer(dataPath);
		LocalMarket market = OpenMarket();
		// Spent elsewhere: the client still shows the old balance.
		p.Coins = 100;
		Hire(market, b => b.price.coins > 0);
		Assert.True(TestGame.RunUntil(() => UIManager.Instance.dialog.activeSelf));

		Assert.Equal(0, CharacterManager.Instance.Characters.Count);
		Assert.Empty(p.Boxers);
		Assert.Equal(100, p.Coins);
		Assert.Equal(Store.StartCoins, PlayerData.Instance.Credits.Coins);
		Assert.DoesNotContain(CharacterManager.Instance.BaseMarketplace.GetCharactersByCategory("LIGHT", false), b => b.hired);
	}

	[Fact]
	public void BuyingTheNextGymSlotChargesItsPrice()
	{
		Player p = TestGame.BootPlayer(dataPath);
		// The next slot is for sale once the market is unlocked.
		p.Locks |= 1 << (int)GameFeature.MARKET;
		TestGame.BootPlayer(dataPath);
		int slots = p.GymSlots, coins = p.Coins;
		CharacterSelectionItem next = Roster(d => d.nextToUnlock);
		TestGame.Tap(next.emptySlot.Find("ibtn_action").gameObject);
		Assert.True(TestGame.RunUntil(() => PlayerData.Instance.GymSlotCount == slots + 1));

		Assert.Equal(slots + 1, p.GymSlots);
		Assert.Equal(coins - GameDatabase.Instance.BoxerSlotsConfig.slotParams[slots].coins, p.Coins);
		Assert.Equal(p.Coins, PlayerData.Instance.Credits.Coins);
		Assert.False(next.data.slotLocked);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void OnceASlotIsBoughtTheFollowingOneIsForSale()
	{
		Player p = TestGame.BootPlayer(dataPath);
		p.Locks |= 1 << (int)GameFeature.MARKET;
		TestGame.BootPlayer(dataPath);
		int slots = p.GymSlots;
		TestGame.Tap(Roster(d => d.nextToUnlock).emptySlot.Find("ibtn_action").gameObject);
		Assert.True(TestGame.RunUntil(() => PlayerData.Instance.GymSlotCount == slots + 1));
		// The slot after it had no buy button; now the next to unlock, it shows one that buys it.
		GameObject buy = Roster(d => d.nextToUnlock).emptySlot.Find("ibtn_action").gameObject;
		Assert.True(buy.activeInHierarchy);
		TestGame.Tap(buy);
		Assert.True(TestGame.RunUntil(() => PlayerData.Instance.GymSlotCount == slots + 2));
		Assert.Equal(slots + 2, p.GymSlots);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void AVideoShortensTheInjuryAndGemsEndIt()
	{
		Player p = TestGame.BootPlayer(dataPath);
		Hire(OpenMarket(), b => b.tutorial);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));
		// A lost fight leaves a minor injury of ten hours, ten minutes of it gone; the next run syncs it.
		Func<double, string> time = m => Store.Time(DateTime.UtcNow.AddMinutes(m));
		J injury = new J { ["severity"] = "minor", ["start"] = time(-10), ["end"] = time(590) };
		DateTime ends = Store.Date(injury["end"]);
		p.Boxers[0]["injury"] = injury;
		p.Tutorial = 15;
		TestGame.BootPlayer(dataPath);
		Character boxer = CharacterManager.Instance.Characters.Get(0);
		DateTime end = boxer.InjuryRecovery;
		int gems = p.Gems, reduce = GameDatabase.Instance.Injuries.GetQuickSkip(boxer.Weight, boxer.InjurySeverity);

		// The roster's heal button opens the quick-skip dialog; Reduce plays the ad, then the injury ends sooner.
		CharacterSelectionItem item = Roster(d => d.current);
		QuickSkipDialog dialog = UIManager.Find("dialogs/QuickSkipDialog").GetComponent<QuickSkipDialog>();
		TestGame.Tap(item.fullSlot.Find("ibtn_equip").gameObject);
		Headless.Step();
		Assert.True(dialog.btnReduce.activeSelf);
		TestGame.Tap(dialog.btnReduce);
		Assert.True(TestGame.RunUntil(() => boxer.InjuryRecovery < end));
		Assert.Equal(end.AddSeconds(-reduce), boxer.InjuryRecovery);
		Assert.True(TestGame.RunUntil(() => Store.Date(injury["end"]) == ends.AddSeconds(-reduce)));

		// Once more: the video's cap is reached, so only gems are offered, and they heal now.
		TestGame.Tap(item.fullSlot.Find("ibtn_equip").gameObject);
		Headless.Step();
		Assert.False(dialog.btnReduce.activeSelf);
		TestGame.Tap(dialog.btnSkip);
		Assert.True(TestGame.RunUntil(() => !boxer.Injured));
		Assert.False(p.Boxers[0].ContainsKey("injury"));
		Assert.True(p.Gems < gems);
		Assert.Equal(p.Gems, PlayerData.Instance.Credits.Gems);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void AnotherUsersGymShowsTheirBoxers()
	{
		Player other = TestGame.BootPlayer(otherPath);
		Hire(OpenMarket(), b => b.tutorial);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));
		TestGame.BootPlayer(dataPath);

		// As the tournament standings open it for a participant.
		UIManager.Context.SetObject("Participant", new ParticipantDetails { userId = other.Id, name = "Other" });
		GameObject view = UIManager.Find("main/ParticipantGym");
		UIManager.ShowView(view, UIManager.OpenMode.SubPanel);
		CharacterSelectionDetails[] items = null;
		Assert.True(TestGame.RunUntil(() => (items = view.GetComponentsInChildren<CharacterSelectionDetails>()).Length > 0));

		Assert.Equal(other.Boxers.Single()["id"], items.Single().boxer.id);
		Assert.Equal(other.Boxers.Single()["name"], items.Single().boxer.Name);
		TestGame.Tap(view.transform.Find("ibtn_back").gameObject);
		Assert.True(BootScene.FirstScreenShown);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	/// <summary>A hired boxer owning a glove of its weight (given on the server, synced on the next run); opens its looks screen from the roster.</summary>
	CharacterEquipController OpenEquip(Player p, out string glove)
	{
		Hire(OpenMarket(), b => b.tutorial);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));
		glove = CharacterManager.CurrentCharacter().Weight + "_V_GLOVE001";
		p.Inventory[glove] = 0;
		p.Tutorial = 15;
		TestGame.BootPlayer(dataPath);
		CharacterSelectionItem item = Roster(d => d.current);
		TestGame.Tap(item.fullSlot.Find("ibtn_equip").gameObject);
		CharacterEquipController equip = UIManager.Find("main/BoxerEquip").GetComponent<CharacterEquipController>();
		Assert.True(equip.gameObject.activeSelf);
		// The stage shows the boxer once its fade is over.
		Headless.RunFrames(30);
		return equip;
	}

	[Fact]
	public void EquippingAnOwnedGloveChangesTheBoxersLook()
	{
		Player p = TestGame.BootPlayer(dataPath);
		CharacterEquipController equip = OpenEquip(p, out string glove);
		Character boxer = CharacterManager.CurrentCharacter();
		string look = boxer.customization;
		// A tap on the glove's row in the list.
		VisualItem visual = PlayerData.Instance.Inventory.FilterVisual(ShopItemsConstants.GlovesCategory, boxer.Weight).Single();
		CharacterEquipItem row = equip.scrollList.GetComponentsInChildren<CharacterEquipItem>().Single(i => i.equipData != null && i.equipData.visual == visual);
		TestGame.Click(row.gameObject);
		Assert.True(row.equipData.equipped);
		Headless.RunFrames(30);
		var (shown, held) = TestGame.Stats(UIManager.Find("TopBar/StatusBar").transform, boxer);
		Assert.Equal(held, shown);
		TestGame.Tap(equip.btnBack);
		Assert.True(TestGame.RunUntil(() => !equip.gameObject.activeSelf));

		Assert.NotEqual(look, boxer.customization);
		Assert.Same(visual, boxer.visualItems[ShopItemClass.VisualGloves]);
		Assert.Equal(glove, visual.proxy.ID);
		Assert.Equal(boxer.customization, p.Boxers[0]["genCode"]);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void UpgradingAnOwnedItemChargesItsPriceAndStoresTheLevel()
	{
		Player p = TestGame.BootPlayer(dataPath);
		CharacterEquipController equip = OpenEquip(p, out string glove);
		Assert.True(equip.btnUpgrade.activeSelf);
		TestGame.Tap(equip.btnUpgrade);
		UpgradableItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = equip.upgradeShop.GetComponentsInChildren<UpgradableItem>().FirstOrDefault(i => i.visual != null)) != null));
		Headless.Step();
		int coins = p.Coins, price = row.visual.GetUpgradePrice().coins;
		TestGame.Tap(row.transform.Find("ibtn_upgrade").gameObject);
		Assert.True(TestGame.RunUntil(() => row.visual.itemLevel == 1));

		Assert.Equal(1, p.Inventory[glove]);
		Assert.Equal(coins - price, p.Coins);
		Assert.Equal(p.Coins, PlayerData.Instance.Credits.Coins);
		TestGame.Tap(equip.upgradeShop.transform.Find("ibtn_back").gameObject);
		Assert.Equal("BoxerEquip", UIManager.Instance.CurrentPanel);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void AnUpgradableItemShowsItsNextLevelBesideItsCurrentStat()
	{
		Player p = TestGame.BootPlayer(dataPath);
		CharacterEquipController equip = OpenEquip(p, out string glove);
		TestGame.Tap(equip.btnUpgrade);
		UpgradableItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = equip.upgradeShop.GetComponentsInChildren<UpgradableItem>().FirstOrDefault(i => i.visual != null)) != null));
		Headless.Step();

		// The glove raises one stat: its current and next-level values take the first box of each column.
		Assert.True(row.transform.Find("currentStats/stat0").gameObject.activeSelf);
		Assert.False(row.transform.Find("currentStats/stat1").gameObject.activeSelf);
		Assert.True(row.transform.Find("upgradedStats/stat0").gameObject.activeSelf);
		Assert.False(row.transform.Find("upgradedStats/stat1").gameObject.activeSelf);
		Assert.Equal(0, Headless.ExceptionCount);
	}

	[Fact]
	public void AVisualItemBoughtInTheLooksShopIsChargedAndKeptOnceBackedOut()
	{
		Player p = TestGame.BootPlayer(dataPath);
		CharacterEquipController equip = OpenEquip(p, out string glove);
		TestGame.Tap(equip.btnShop);
		ShopDressableItem row = null;
		Assert.True(TestGame.RunUntil(() => (row = equip.visualShop.GetComponentsInChildren<ShopDressableItem>().FirstOrDefault(i => i.product != null && i.product.ID != glove)) != null));
		Headless.Step();
		ShopProductProxy product = row.product;
		int coins = p.Coins, gems = p.Gems;
		TestGame.Tap(row.btnBuy);
		Assert.True(TestGame.RunUntil(() => product.Bought));

		Assert.Equal(coins - product.price.coins, p.Coins);
		Assert.Equal(gems - product.price.gems, p.Gems);
		Assert.Equal(0, p.Inventory[product.ID]);
		Assert.Equal(p.Coins, PlayerData.Instance.Credits.Coins);
		Assert.Equal(p.Gems, PlayerData.Instance.Credits.Gems);
		Assert.Contains(PlayerData.Instance.Inventory.FilterVisual(product.Details.category, product.Details.weight_category), v => v.proxy == product);
		// Worn at once; backed out of the shop and the looks screen, the look is saved for the next session.
		TestGame.Tap(equip.visualShop.transform.Find("ibtn_back").gameObject);
		TestGame.Tap(equip.btnBack);
		Assert.True(TestGame.RunUntil(() => !equip.gameObject.activeSelf));
		Assert.Equal(CharacterManager.CurrentCharacter().customization, p.Boxers[0]["genCode"]);
		Assert.Equal(0, Headless.ExceptionCount);
		TestGame.BootPlayer(dataPath);
		Assert.Equal(product.ID, CharacterManager.CurrentCharacter().visualItems[product.Details.itemClass].proxy.ID);
	}

	[Fact]
	public void TheWorldMarketOpensABoxersDetails()
	{
		TestGame.BootPlayer(dataPath);
		Hire(OpenMarket(), b => b.tutorial);
		Assert.True(TestGame.RunUntil(() => CharacterManager.Instance.Characters.Count == 1));
		Character boxer = CharacterManager.CurrentCharacter();
		Headless.RunFrames(2);
		// As WorldMarket.OnMarketInfo opens a sale's boxer.
		GameObject view = UIManager.Find("main/MarketBuyWorld").GetComponent<WorldMarket>().detailsView;
		UIManager.Context.SetObject("CharacterViewData", boxer);
		UIManager.ShowView(view, UIManager.OpenMode.SubPanel, null);
		Headless.RunFrames(2);

		Assert.Same(boxer, view.GetComponentInChildren<CharacterSelectionDetails>().boxer);
		Assert.Equal(boxer.Name, view.transform.Find("details/info/txt_name").GetComponent<UILabel>().text);
		var (shown, held) = TestGame.Stats(view.transform.Find("details"), boxer);
		Assert.Equal(held, shown);
		TestGame.Tap(view.GetComponent<CharacterView>().btnBack);
		Assert.True(TestGame.RunUntil(() => !view.activeSelf));
		Assert.Equal(0, Headless.ExceptionCount);
	}
}
