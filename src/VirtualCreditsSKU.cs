/*
 * Drives one pack tile in the shop's scroll list. The list passes a CreditsSKU to RefreshData.
 * Once Start has run, RefreshInfo shows either the free layout or the paid one, with quantity, an
 * optional discount badge and a price label. The tile's buy button sends OnBuyCreditSku up the
 * hierarchy with this tile, so CreditsShop can start the purchase.
 */
using UnityEngine;

//--------------------------------------------------------------------------------
public class VirtualCreditsSku : MonoBehaviour {
	private CreditsSKU creditSku;
	/// <summary>
	/// Data can arrive before Start; until then RefreshData only stores it, and Start draws it.
	/// </summary>
	private bool started;

	/// PUBLIC METHODS /////////////////////////////////////////////////////////////////
	public CreditsSKU sku {
		get { return creditSku; }
	}


	//--------------------------------------------------------------------------------
	private void Start()
	{
		started = true;

		Transform btnBuy = transform.FindChild("ibtn_redeem");
		// The message travels up the parent chain until CreditsShop.OnBuyCreditSku receives this
		// tile.
		UIEventListener.Get(btnBuy.gameObject).onClick = a => { SendMessageUpwards("OnBuyCreditSku", this); };

		RefreshInfo();
	}

	//--------------------------------------------------------------------------------
	public void RefreshData(object shopSku)
	{
		// An argument that is not a CreditsSKU sets creditSku to null, and RefreshInfo then leaves
		// the tile as it was.
		creditSku = shopSku as CreditsSKU;
		if (started)
			RefreshInfo();
	}

	//--------------------------------------------------------------------------------
	private void RefreshInfo()
	{
		if (creditSku != null) {
			UITools.ChangeSpriteAtPath(transform, "img_coin2", creditSku.icon, true);
			// The tile needs children named paid, free and ibtn_redeem (with text and img_icon
			// under it); otherwise FindChild returns null here.
			GameObject paidInfo = transform.FindChild("paid").gameObject;
			GameObject freeInfo = transform.FindChild("free").gameObject;
			UILabel priceLbl = transform.FindChild("ibtn_redeem/text").GetComponent<UILabel>();
			UIWidget paidType = transform.FindChild("ibtn_redeem/img_icon").GetComponent<UIWidget>();
			
			if (creditSku.isFree) {
				freeInfo.SetActive(true);
				paidInfo.SetActive(false);
				paidType.enabled = false;
				priceLbl.pivot = UIWidget.Pivot.Center;

				UITools.ChangeSprite(freeInfo, sku.credits_icon, false, true);
				UITools.SetLocalizedText(priceLbl, "TXT_free");
				UITools.SetActive(transform, "discount_bucks", false);
				UITools.SetActive(transform, "discount_coins", false);
				UITools.SetActive(transform, "freepack", true);
			} else {
				freeInfo.SetActive(false);
				paidInfo.SetActive(true);
				paidType.gameObject.SetActive(true);

				UITools.ChangeSprite(paidInfo, sku.credits_icon, false, true);
				UITools.SetLabelIncrement(paidInfo, creditSku.quantity);

				UITools.SetActive(transform, "freepack", false);

				// The badge shows only when a discount was computed and the CSV row enabled it.
				// Gem packs use the discount_bucks badge and other packs the discount_coins badge.
				if (sku.discount != 0 && sku.showDiscount)
				{
					if (creditSku.type == VirtualCurrency.Type.Gems) {
						UITools.SetActive(transform, "discount_bucks", true);
						UITools.SetActive(transform, "discount_coins", false);
						UITools.SetLabelIncrementPercent(transform, "discount_bucks/txt_value", sku.discount);
					} else {
						UITools.SetActive(transform, "discount_bucks", false);
						UITools.SetActive(transform, "discount_coins", true);
						UITools.SetLabelIncrementPercent(transform, "discount_coins/txt_value", sku.discount);
					}
				}
				else {
					UITools.SetActive(transform, "discount_bucks", false);
					UITools.SetActive(transform, "discount_coins", false);
				}

				// Gem packs show the price string centred without the currency icon. Coin packs
				// show it right-aligned beside the enabled icon.
				if (creditSku.type == VirtualCurrency.Type.Gems) {
                    paidType.enabled= false;
					priceLbl.text = sku.localizedPrice;
					priceLbl.pivot = UIWidget.Pivot.Center;
					priceLbl.MarkAsChanged();
				}
				else {
					paidType.enabled = true;
					priceLbl.text = sku.localizedPrice;
					priceLbl.pivot = UIWidget.Pivot.Right;
					priceLbl.MarkAsChanged();
				}
			}
		}
	}
}
