/*
 * Static shop helpers. A pre-purchase check starts payment only for a product still on sale. A
 * failure handler maps the status of a failed ShopItemBuy command to an alert message.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ShopController {

	public static void OnBuyRequest(ShopProductProxy shopProduct, System.Action onBuyItem) {
		// The status is refreshed against ChallengeClient.Now first. Availability is checked
		// before promotion expiry, so an unavailable product reports that even if its promotion
		// has also ended.
		shopProduct.UpdateItemStatus(ChallengeClient.Now);
		if (!shopProduct.IsAvailable()) {
			ShowErrorDialog(TextManager.GetFormattedText("TXT_shop_not_avail"));
		} else 	if(shopProduct.ExpiredPromotion) {
			ShowErrorDialog(TextManager.GetText("TXT_shop_limited_expired"));
		} else {
			GameActivities.BeginPurchase(shopProduct.price, onBuyItem);
		}
		
	}

	private static void ShowErrorDialog(string errorMessage) {
		UIManager.ShowAlert(errorMessage, null, "OnDialogClosed");
	}

	public static void HandleBuyFailure (AsyncCommand command) {
		int errorCode = command.Status;
		ShopItemBuy buy=command as ShopItemBuy;
		ShopProductProxy shopProduct = buy.Product;
		BC_Json.JsonObject data = command.Result as BC_Json.JsonObject;
		// When the failed reply carries a JSON object, the product's status is updated from it
		// before any message is shown.
		if(data != null) {
			shopProduct.UpdateItemStatusFromJSON(data);
		}
		switch (errorCode) {
			case 2001:
				string errorMessage = TextManager.GetText("TXT_shop_limited_expired");
				ShowErrorDialog(errorMessage);
				break;
			case 2002:
				errorMessage = TextManager.GetFormattedText("TXT_shop_out_of_stock");
				ShowErrorDialog(errorMessage);
				break;
			case 2003:
				errorMessage = TextManager.GetFormattedText("TXT_shop_not_avail");
				ShowErrorDialog(errorMessage);
				break;
			default:
				// An unknown error occured, just go back to the lobby
				DbgUtil.Error("Invalid shop command error: " + command.Status.ToString());
				GameManager.Instance.ShowServerErrorDialog();
				break;
		}
	}
	
}
