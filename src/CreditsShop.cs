/*
 * Runs the currency shop screen with two tabs, bucks and coins, each served by a
 * CurrencyShopController subclass. Start initialises both controllers with this shop, opens the
 * tab named in the UI context and checks for a pending ad reward. Switching tabs sets
 * currentController and refills the scroll list from its FillSkuItem. Item buttons send
 * OnBuyCreditSku upward, which stores the chosen tile in purchasingSku and passes its pack to the
 * current controller. The controller later calls OnBucksPurchased or OnCoinsPurchased, which
 * credit the player, play the gain animation and close the panel when it ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Base class for one tab's purchase logic. OnInit must run first, because the purchase callbacks
/// use controller.
/// </summary>
internal abstract class CurrencyShopController {
	protected CreditsShop controller;
	protected ArrayList availableSKUItems;

	/// PUBLIC METHODS /////////////////////////////////////////////////////////////////
	public virtual void OnInit(CreditsShop shop)
	{
		controller = shop;
		availableSKUItems = new ArrayList(5);
	}

	public abstract void OnDestroy();
	public abstract void FillSkuItem(IList availablePacks);
	public abstract void Purchase(CreditsSKU pack);
}

public class CreditsShop : MonoBehaviour {
	public GameObject btnBucks;
	public GameObject btnCoins;
	public UIArrayListWrapped scrollList;

	private UISpinner spinner;
	private VirtualCreditsSku purchasingSku;
	private bool started;
	/// <summary>
	/// True while the closing animation plays; buy taps are ignored during that time.
	/// </summary>
	private bool closing;
	/// <summary>
	/// Shared list handed to the scroll view, cleared and refilled on every tab switch.
	/// </summary>
	private ArrayList skuList;
	private BucksShopController bucksController;
	private CoinsShopController coinsController;
	private CurrencyShopController currentController;


	/// PUBLIC METHODS /////////////////////////////////////////////////////////////////
	//--------------------------------------------------------------------------------
	private void Awake()
	{
		// The controllers are created here but initialised in Start.
		bucksController = new BucksShopController();
		coinsController = new CoinsShopController();
		currentController = null;
	}

	//--------------------------------------------------------------------------------
	private void Start()
	{
		started = true;
		closing = false;
		skuList = new ArrayList(10);
		spinner = new UISpinner();

		bucksController.OnInit(this);
		coinsController.OnInit(this);
				
		// OpenShop switches straight to a controller, so both must already be initialised.
		OpenShop();
		CheckPendingEvents();
	}

	private void OnDestroy()
	{
		bucksController.OnDestroy();
		coinsController.OnDestroy();
	}

	/// EVENTS /////////////////////////////////////////////////////////////////////////
	//--------------------------------------------------------------------------------
	private void OnClosePanel()
	{
		UIManager.Instance.Back(1);
		spinner.Hide();
		closing = false;
	}

	private void OnButtonActivated(GameObject btn)
	{
		// A button whose name ends in "coins" opens the coins tab; any other button opens bucks.
		if (btn.name.EndsWith("coins")) {
			ShowCoinsPacks(false);
		}
		else {
			ShowBucksPacks(false);
		}
	}


	/// METHODS ////////////////////////////////////////////////////////////////////////
	private void OpenShop()
	{
		// Any context value other than "coins", including none, opens the bucks tab.
		string str = UIManager.Context.GetString("Credits/Currency");
		if (str == "coins") {
			ShowCoinsPacks(true);
		}
		else {
			ShowBucksPacks(true);
		}
	}

	internal void ShowBucksPacks(bool mimicPress = false)
	{
		// Re-selecting the tab already shown does nothing: the list is not refilled and no view
		// event is sent.
		if (currentController == bucksController) return;

		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY", "ViewBucks");
		// mimicPress sets the tab button's toggle for switches that do not come from a press.
		btnCoins.GetComponent<UIImageButtonEx>().SetToggleState(false);
		if (mimicPress) btnBucks.GetComponent<UIImageButtonEx>().SetToggleState(true);
		currentController = bucksController;
		RefreshItemList();
	}

	internal void ShowCoinsPacks(bool mimicPress = false)
	{
		if (currentController == coinsController) return;

		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_COINS", "ViewCoins");
		btnBucks.GetComponent<UIImageButtonEx>().SetToggleState(false);
		if (mimicPress) btnCoins.GetComponent<UIImageButtonEx>().SetToggleState(true);
		currentController = coinsController;
		RefreshItemList();
	}

	private void RefreshContents()
	{
		purchasingSku = null;
		if (started) {
			// Cleared so that the tab opened again on the one already shown still refills its list.
			currentController = null;
			OpenShop();
			CheckPendingEvents();
		}

		// Reconnecting lets free packs appear on a later refill, since the bucks list shows them
		// only while Tapjoy is connected.
		if (!AdsManager.Tapjoy.isConnected) {
			AdsManager.Tapjoy.Reconnect();
		}
	}

	//--------------------------------------------------------------------------------
	private void CheckPendingEvents()
	{
		if (Singleton<RewardManager>.Instance.HasAdsRewardPending) {
			GetComponent<AdsRewardListener>().ShowAdRewardPopup();
		}
	}

	private void ClearItemList()
	{
		skuList.Clear();
		scrollList.EnableChildrens(false);
	}

	private void RefreshItemList()
	{
		skuList.Clear();
		// The controller appends into skuList; assigning it to Contents then updates the scroll
		// view.
		currentController.FillSkuItem(skuList);
		scrollList.Contents = skuList;
	}


	/// EVENTS /////////////////////////////////////////////////////////////////////////
	//--------------------------------------------------------------------------------
	private void OnBuyCreditSku(VirtualCreditsSku skuItem)
	{
		if (closing) return;

		if (skuItem == null) {
			return;
		}

		if (skuItem.sku == null) {
			return;
		}

		Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY", "Choose", skuItem.sku.id);

		purchasingSku = skuItem;
		// purchasingSku is set before Purchase so the completion callbacks can find the pack and
		// its tile.
		currentController.Purchase(purchasingSku.sku);
	}

	internal void OnBucksPurchased()
	{
		// Bucks go in the second amount argument; the coins path below uses the first.
		GameActivities.BoughtCurrency(0, purchasingSku.sku.quantity, purchasingSku.sku.id);

		Singleton<PlayerData>.Instance.Stats.IncrementCreditsPack();

		GameActivities.PlayGainAnimation(0, purchasingSku.sku.quantity, purchasingSku.transform.FindChild("paid"));
		StartCoroutine(WaitAnimAndClose());
	}

	internal void OnCoinsPurchased()
	{
		GameActivities.BoughtCurrency(purchasingSku.sku.quantity, 0, purchasingSku.sku.id);
		GameActivities.PlayGainAnimation(purchasingSku.sku.quantity, 0, purchasingSku.transform.FindChild("paid"));
		StartCoroutine(WaitAnimAndClose());
	}

	private IEnumerator WaitAnimAndClose()
	{
		// Stays true until OnClosePanel clears it after all gain animations have finished.
		closing = true;
		while (BonusAnimations.Instance.HasActiveAnimations) {
			yield return null;
		}

		OnClosePanel();
	}
}
