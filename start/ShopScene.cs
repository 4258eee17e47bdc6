// The menu scene's shop and bonus parts, built with the game's classes: the item lists of the daily and
// friends bonus popups (the menu shows them at its start), the top bar's cash panel and the reward
// animations (BonusAnimations) that fly gained coins and gems to it, the credits shop and the popup
// that offers to pay missing coins in gems.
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
		friends.btnClose = Child(main.friendBonus, "ibtn_close");
		friends.btnInvite = Child(main.friendBonus, "ibtn_invite");
		main.installBonus.GetComponent<FirstInstallBonusController>().itemRedeem = Item<FirstInstallBonusItem>(main.installBonus);

		CashPanel cash = Child(root, "TopBar/CashPanel").AddComponent<CashPanel>();
		cash.coinsBtn = Child(cash.gameObject, "coins");
		cash.bucksBtn = Child(cash.gameObject, "dollars");
		cash.coinsFx = Fx(Child(cash.coinsBtn, "img_ico_coins"));
		cash.gemsFx = Fx(Child(cash.bucksBtn, "img_ico_dollars"));
		cash.spawner = Child(cash.gameObject, "popups").AddComponent<PopupSpawner>();
		cash.spawner.popupPrefab = Child(prefabs, "popup");
		cash.spawner.popupPrefab.AddComponent<UILabel>();
		cash.spawner.popupPrefab.AddComponent<PopupText>();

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
		shop.btnBucks = Child(shop.gameObject, "tab_bucks");
		shop.btnBucks.AddComponent<UIImageButtonEx>();
		shop.btnCoins = Child(shop.gameObject, "tab_coins");
		shop.btnCoins.AddComponent<UIImageButtonEx>();
		shop.scrollList = Child(shop.gameObject, "list").AddComponent<UIArrayListWrapped>();
		credits.missingCoinsDialog = View(root, "dialogs/MissingCoinsDialog");
		MissingCoinsDialog missing = credits.missingCoinsDialog.AddComponent<MissingCoinsDialog>();
		missing.btnConfirm = Child(missing.gameObject, "ibtn_ok");
		missing.btnCancel = Child(missing.gameObject, "ibtn_cancel");
		missing.txtMessage = Label(missing.gameObject, "txt_message");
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
		GameObject btn = Child(item, "ibtn_redeem");
		btn.AddComponent<BoxCollider>();
		btn.AddComponent<UIImageButtonEx>();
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
