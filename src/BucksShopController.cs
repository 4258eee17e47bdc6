/*
 * Sells the real-money bucks packs through the in-app billing singleton. On init it copies store
 * prices into the catalog's bucks packs and recomputes their discounts. FillSkuItem lists the
 * packs, and it shows a free pack only when Tapjoy is connected or the code runs in the editor.
 * Purchase sends free packs to the offer wall and paid ones to billing, with this object as the
 * callback target. OnPurchaseFailed or OnPurchaseConsumed hides the spinner that Purchase shows,
 * and OnPurchaseConsumed tells the shop to credit the pack.
 */
using System.Collections.Generic;

using UnityEngine;

internal class BucksShopController : CurrencyShopController, PurchaseProductDelegate {
	private string entrance;
	private UISpinner spinner;

	//--------------------------------------------------------------------------------
	public BucksShopController()
	{
	}

	/// PUBLIC METHODS /////////////////////////////////////////////////////////////////
	public override void OnInit(CreditsShop shop)
	{
		base.OnInit(shop);
		spinner = new UISpinner();
		GetPrices();
	}

	public override void OnDestroy()
	{
	}

    public override void FillSkuItem(System.Collections.IList availablePacks)
    {
        List<CreditsSKU> bucks = Singleton<GameDatabase>.Instance.CreditsShopCatalog.bucksPacks;
        for(int i = 0; i < bucks.Count; i++) { 
            CreditsSKU pack = bucks[i];
            if (!pack.isFree || AdsManager.Tapjoy.isConnected || Application.isEditor)
            {
                availablePacks.Add(pack);
            }
        }
        
        // Packs are still added above when billing is off. The alert only tells the player they
        // cannot be bought, and each failure cause is reported as its own event first.
        if (!Singleton<InAppPurchase>.Instance.isBillingEnabled)
        {
            if (Singleton<InAppPurchase>.Instance.isInitFailed) {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY", "ViewError", "Billing");
            }

            if (Singleton<InAppPurchase>.Instance.isQueryFailed) {
                Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY", "ViewError", "Prices");
            }

            UIManager.ShowLocalizedAlert("TXT_billing_notavail", null, "OnDialogClosed");
        }
    }

	public override void Purchase(CreditsSKU pack)
	{
		if (pack.isFree) {
			AdsManager.Tapjoy.ShowOfferWall();
		}
		else if (Singleton<InAppPurchase>.Instance.isBillingEnabled) {
			if (!Application.isEditor) {
				spinner.Show();
			}
			Singleton<InAppPurchase>.Instance.Purchase(pack.id, UIManager.Context.GetString("CreditShopFrom"), this);
		}
		else {
			Debug.LogWarning("Billing disabled. Cannot purchase " + pack.id);
		}
	}

	//--------------------------------------------------------------------------------
	public void OnPurchaseFailed(OnePF.SkuDetails skuDetails, InAppPurchaseResult result)
	{
		spinner.Hide();
		// A cancelled purchase closes quietly; any other result shows an error dialog.
		if (result != InAppPurchaseResult.IAP_CANCELLED) {
			InAppPurchaseUtils.ShowErrorDialog(result);
		}
	}

	public void OnPurchaseSuccess(OnePF.SkuDetails skuDetails, BC_Json.JsonObject response)
	{
	}

	public void OnPurchaseConsumed(OnePF.SkuDetails skuDetails)
	{
		spinner.Hide();
		// The pack is credited only when billing reports it consumed, not in OnPurchaseSuccess.
		// OnBucksPurchased reads the pack from the shop's purchasingSku, not from skuDetails.
		controller.OnBucksPurchased();
	}

	private void GetPrices()
	{
		List<CreditsSKU> bucks = Singleton<GameDatabase>.Instance.CreditsShopCatalog.bucksPacks;
		InAppPurchase instance = Singleton<InAppPurchase>.Instance;
		foreach (CreditsSKU pack in bucks) {
			if (!pack.isFree) {
				if (instance.Inventory != null && instance.Inventory.HasDetails(pack.id)) {
					// Replaces the CSV price label with the store's localized string. value is
					// overwritten only when the store reports a nonzero PriceValue, so a zero
					// never wipes the CSV figure.
					pack.localizedPrice = instance.Inventory.GetSkuDetails(pack.id).Price;
					OnePF.SkuDetails skuDetails = instance.Inventory.GetSkuDetails(pack.id);
					if (skuDetails.PriceValue != 0)
						pack.value = skuDetails.PriceValue;
				}
				else {
					// Without store details the label shows dashes and value keeps its CSV figure.
					pack.localizedPrice = "---";
				}
			}
		}

		// Discounts are recomputed after the store prices are in, since SetDiscount divides
		// quantity by value.
		CreditsSKUCatalog.SetDiscount(bucks);
	}
}
