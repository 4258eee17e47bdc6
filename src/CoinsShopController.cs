/*
 * Sells coin packs paid for with gems from the player's balance. Purchase checks the gem balance,
 * records the price in GameActivities.LastPrice and posts a server command. The command's
 * completion callback applies that stored price, logs the sale and tells the shop to credit the
 * coins. When gems fall short, the player is offered a switch to the bucks tab.
 */
using System.Collections.Generic;

using UnityEngine;

internal class CoinsShopController : CurrencyShopController {
	/// <summary>
	/// Pack of the latest purchase attempt, read by OnPurchaseSuccess when the server command
	/// completes.
	/// </summary>
	private CreditsSKU currentPack;

	//--------------------------------------------------------------------------------
	public CoinsShopController()
	{
	}

	/// PUBLIC METHODS /////////////////////////////////////////////////////////////////
	public override void OnInit(CreditsShop shop)
	{
		base.OnInit(shop);
		CreditsSKUCatalog.SetDiscount(Singleton<GameDatabase>.Instance.CreditsShopCatalog.coinsPacks);
	}

	public override void OnDestroy()
	{
	}

    public override void FillSkuItem(System.Collections.IList availablePacks)
    {
        List<CreditsSKU> coins = Singleton<GameDatabase>.Instance.CreditsShopCatalog.coinsPacks;
        for(int i = 0; i < coins.Count; i++) { 
            CreditsSKU pack = coins[i];
            availablePacks.Add(pack);
        }
    }

	public override void Purchase(CreditsSKU pack)
	{
		currentPack = pack;
		PlayerData player = Singleton<PlayerData>.Instance;

		// For coin packs value is a gem cost, so the price is built as 0 coins and value gems.
		if (player.Credits.HasEnoughGems(pack.value)) {
			GameActivities.LastPrice = new VirtualCurrency.Credits(0, pack.value);

			ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/shop/packs/coins/" + pack.id);
			cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
			cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
			// Only completion is handled. OnPurchaseSuccess reads currentPack and LastPrice, so
			// both must still describe this pack when the command completes.
			cmd.OnComplete += OnPurchaseSuccess;
			cmd.Send();
		}
		else {
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_POPUP", "View");
			UIManager.ShowActionDialog(TextManager.GetText("TXT_alert_no_bucks"), TextManager.GetText("TXT_goto_credits"), this, "OnBuyBucks", null);
		}
	}

	private void OnBuyBucks(GameObject dlg)
	{
		// Switches to the bucks tab and sets its button's toggle as if it had been pressed.
		controller.ShowBucksPacks(true);
	}

	private void OnPurchaseSuccess(AsyncCommand cmd)
	{
		GameActivities.ApplyPriceCost("MoneyShop", currentPack.id);
		Analytics.SendDesignEvent(Analytics.EventArea.GP, currentPack.quantity, "MONEY_COINS", "Buy", currentPack.id);
		controller.OnCoinsPurchased();
	}
}
