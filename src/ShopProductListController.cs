/*
 * Builds the row list of products in the category stored under "Shop/Category" and runs the buy
 * flow for them. RefreshPage sets the title and starts a coroutine that waits one frame, updates
 * each product's status and cost multiplier, and adds one row per shown product, using the prefab
 * that prefabMap gives for its item class. A buy press stores the row in currentItem. Paid
 * products go straight to purchase confirmation; free ones first play an ad and enter the same
 * purchase flow only if the video completes. OnBuyConfirm sends the buy command, and
 * HandleBuySuccess equips the item, updates stats and stock, plays feedback and navigates back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopProductListController : MonoBehaviour
{
	/// <summary>
	/// Ad tag used for the readiness check, prefetching and showing of sponsored free items.
	/// </summary>
	const string ADS_TAG = "617c67d0";

	/// <summary>
	/// When the list holds this many rows or fewer, it is centred on its middle row instead of
	/// enabling snap-to-child.
	/// </summary>
	public int MIN_ITEM_PER_PAGE = 3;

	public GameObject listView;
	public GameObject txtPageTitle;
	public GameObject collectEnergyRestore;
	public GameObject collectTechnique;
	public GameObject collectStatsBoost;
	public AudioClip boughtClip;
	//
	Dictionary<ShopItemClass, GameObject> prefabMap;
	ShopBaseItem currentItem;
	bool started = false;

    private void RefreshContents()
    {
		// Before Start, a refresh request is ignored, because Start runs RefreshPage itself.
		if (started)
			RefreshPage();
    }

    void OnClosing()
	{
		currentItem = null;
		BasicList basicList = listView.GetComponentInChildren<BasicList> ();
		basicList.Clear (true);
	}

	void Awake()
	{
		prefabMap = new Dictionary<ShopItemClass, GameObject> ();
		prefabMap.Add (ShopItemClass.CollectEnergyRestore, collectEnergyRestore);
		prefabMap.Add (ShopItemClass.CollectKORestore, collectEnergyRestore);
		prefabMap.Add (ShopItemClass.CollectFightingBoost, collectTechnique);
		prefabMap.Add (ShopItemClass.CollectStatsBoost, collectStatsBoost);
	}

	void Start()
	{
		started = true;
		RefreshPage ();
	}

	void RefreshPage()
	{
		currentItem = null;
		
		string currentCategory = UIManager.Context.GetString ("Shop/Category");
		
		UITools.SetLocalizedText (txtPageTitle, currentCategory, 0);
		
		StartCoroutine(BuildItemList (currentCategory));

		PrefetchAds ();
	}

	IEnumerator BuildItemList(string currentCategory)
	{
		// Building waits until the end of the frame.
		yield return new WaitForEndOfFrame ();

		Character currentChar = CharacterManager.CurrentCharacter ();
		List<ShopProductProxy> productList = Singleton<GameDatabase>.Instance.ShopDB.GetProductsByCategory (currentChar.Weight, currentCategory);

		BasicList basicList = listView.GetComponentInChildren<BasicList> ();

		basicList.Clear (false);

		DateTime currentTime = ChallengeClient.Now;

		int index = 0;

		// A percentage applied to every product's price through SetCostMultiplier. For example,
		// 150 turns a 200-coin price into 300.
		int priceCostMul = Singleton<GameDatabase>.Instance.ItemFightMultipliers.GetCostMultiplier(currentCategory, currentChar.Weight, currentChar.level);
		foreach (ShopProductProxy product in productList)
		{
			// UpdateItemStatus resets the price from the product data, so the multiplier must be
			// applied after it. Because of that reset, repeated refreshes do not compound the
			// multiplier.
			product.UpdateItemStatus(currentTime);
			product.SetCostMultiplier(priceCostMul);

			ShopItem itemDetails = product.Details;
			// The prefab lookup happens before the availability checks, so even skipped products
			// need a prefabMap entry.
			GameObject customPrefab = prefabMap[itemDetails.itemClass];

			// IsAvailable always returns true for free products, so free products are filtered
			// only by the ad check below.
			if (!product.IsAvailable())
			{
				continue;
			}

			// Hide free item if ads are not ready
			else if (product.IsFree && !AdsManager.CanShowTag(ADS_TAG))
			{
				continue;
			}

			GameObject go = basicList.Add (customPrefab);
			ShopBaseItem item = go.GetComponent<ShopBaseItem> ();

			// Uses assignment rather than +=, so a reused row never ends up with stacked click
			// handlers.
			UIEventListener.Get(item.btnBuy).onClick = OnShopBtnPressed;

			item.RefreshData(product);

			index++;
		}

		// index counts the rows filled in this pass. Entries from index up to Count are disabled.
		basicList.DisableRange (index, basicList.Count);

		basicList.ResetPosition (false);

		if (basicList.Count <= MIN_ITEM_PER_PAGE)
		{
			// Center on current item
			basicList.CenterTo (basicList.Count >> 1);
		}
		else
		{
			UICenterOnChild centerOnChild = basicList.GetComponentInChildren<UICenterOnChild> ();
			centerOnChild.enabled = true;

			basicList.CenterTo (0);
		}
	}
	

	void OnShopBtnPressed(GameObject buyButton)
	{
		// The row is found by walking up from the pressed button.
		ShopBaseItem item = NGUITools.FindInParents<ShopBaseItem> (buyButton);

		currentItem = item;

		if (item.product.IsFree)
		{
			StartCoroutine(ShowAdvertisement());
		}
		else
		{
			GameActivities.BeginPurchase (item.product.price, OnBuyConfirm);
		}
	}


	IEnumerator ShowAdvertisement()
	{
		GameObject sponsoredGo = UIManager.Find("SponsoredBy");

		// Make visible the watch ad message
		sponsoredGo.SetActive(true);
		UITools.SetLocalizedText(sponsoredGo, "TXT_item_sponsored", 0);

		// Input stays locked until OnAdsClosed pops it, on every path.
		UIManager.Instance.InputControl.Push();

		JukeBox.Get().FadeOutMusic(false);

		// Give some time for the message to be readeable
		yield return new WaitForSeconds(1f);

		// The close handler is subscribed only after the one-second pause. If ShowTag returns
		// false, it is called directly so that music, the message and input are still restored.
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed += OnAdsClosed;

		// Show ad or fallback to next action
		if (!AdsManager.ShowTag(ADS_TAG, null))
		{
			OnAdsClosed();
		}
	}

	
	void OnAdsClosed()
	{
		// Unsubscribes so the handler runs once per ad shown.
		SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= OnAdsClosed;

		JukeBox.Get().FadeInMusic();
		UIManager.Find("SponsoredBy").SetActive(false);
		
		// Unlock touch screen
		UIManager.Instance.InputControl.Pop();
		
		// Only a completed video continues to the purchase; a failure shows an alert. Any other
		// outcome ends here without buying.
		if (AdsManager.IsVideoCompleted())
		{
			Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", "Vungle", "SponsoredFightItem");
			// currentItem was set when the button was pressed. Its price is zero here, since only
			// free products reach this path.
			GameActivities.BeginPurchase(currentItem.product.price, OnBuyConfirm);
		}
		else if (AdsManager.IsFailed())
		{
			UIManager.ShowLocalizedAlert("TXT_ads_not_shown", null, "OnDialogClosed");
		}
	}


	void PrefetchAds() {
		if (AdsManager.TagIsReady(ADS_TAG)) {
			AdsManager.Prefetch(ADS_TAG);
		}
	}

	
	void OnBuyConfirm()
	{
		ChallengeCommand cmd = new ShopItemBuy (currentItem.product);

		Character currentChar = CharacterManager.CurrentCharacter ();

		cmd.SetArg ("character_id", currentChar.id);

		// The cost sent to the server is the one GameActivities recorded for the confirmed
		// purchase, not the product's price field.
		cmd.SetArg ("cost.coins", GameActivities.LastPrice.coins);
		cmd.SetArg ("cost.gems", GameActivities.LastPrice.gems);
		
		// The completion handler is attached before Send.
		cmd.OnComplete += HandleBuySuccess;

		cmd.Send ();
	}
	
	void HandleBuySuccess(AsyncCommand command)
	{
		ShopItemBuy buyCmd = command as ShopItemBuy;

		ShopProductProxy product = buyCmd.Product;
		BC_Json.JsonObject jsonRoot = buyCmd.GetJsonObject ();

		// The cost key joins the item's weight category and the product category with no
		// separator.
		GameActivities.ApplyPriceCost ("FightItem", product.Details.weight_category + product.Category);

		// Update boxer shop
		Character currentChar = CharacterManager.CurrentCharacter ();
		currentChar.EquipItem (product.ID);

		// Feedback
		NGUITools.PlaySound (boughtClip);

		// Update player stats
		Singleton<PlayerData>.Instance.Stats.UpdateItemsBought (product);

		// Notify the item bought event
		Singleton<EventPublisher>.Instance.notifyEvent( GameEvent.ITEM_BOUGHT, product);

		// Update stock
		product.UpdateCurrentStock( jsonRoot.ParseInt("stock", 0) );

		// Unlock shop buttons and update stock information
		StartCoroutine(PlayAnimAndBack(product));

		// notify before the back operation, other will call GetCategoryListFromCategory with current shop item type
		// ex: category "PUNCHES" => item_subtype "PUNCHES" but with category "STATS_BOOST" => item_subtype "SUPPORT"
		Analytics.SendValueEvent(Analytics.EventArea.GP, "FIGHT_EQUIP", "Buy", CharacterManager.CurrentCategory(), product.Category, product.ID);

		if(SingletonMonobehavior<Tutorial>.Instance.SecondTutorial.IsRunning)
		{
			Analytics.SendDesignEvent(Analytics.EventArea.NULL, "TUTORIAL", "Fight_Step9.1_op_BuyFightItem");
		}

		// Re-cache ads
		PrefetchAds ();
	}

	IEnumerator PlayAnimAndBack(ShopProductProxy product)
	{
		currentItem.GetComponent<ShopBaseItem> ().PlayBoughtAnimation ();
		// Input is locked for the quarter second before navigating.
		UIManager.Instance.InputControl.Push ();
		
		yield return new WaitForSeconds (0.25f);

		// Instant training products go back one screen, other consumables go back two, and
		// everything else stays on the list.
		if (product.Details.itemClass == ShopItemClass.InstantTraining) {
			UIManager.Instance.Back (1);
		} else if (product.Details.type == ShopItemType.Consumable) {
			UIManager.Instance.Back (2);
		}

		UIManager.Instance.InputControl.Pop ();
	}
}
