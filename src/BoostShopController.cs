/*
 * Shows the current character's training boost products for the active training category and
 * handles buying them with currency or by watching a sponsored ad. RefreshPage (from Start, and
 * from RefreshContents once started) fills currentItems, then BuildItemList runs at end of frame
 * to create list entries, apply the price multiplier and leave out items that cannot be shown.
 * Pressing buy stores the pressed entry in currentItem. Free items go through ShowAdvertisement
 * and OnAdsClosed before BeginPurchase, while paid items go straight to BeginPurchase; both paths
 * end in OnBuyConfirm, which sends a ShopItemBuy command. HandleBuySuccess applies cost and
 * effects, updates stock and runs PlayAnimAndBack, so currentItem is shared state that these
 * asynchronous steps all read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using BC_Json;

public class BoostShopController : MonoBehaviour
{
    /// <summary>
    /// Ad tag used for every readiness check, prefetch and show in this controller.
    /// </summary>
    private const string ADS_TAG_TRAINING_BOOST = "b5b5240";

    /// <summary>
    /// Centering threshold: lists with this many entries or fewer are centered on their middle
    /// entry; longer lists enable child centering and start at the first entry.
    /// </summary>
    public int MIN_ITEM_PER_PAGE = 3;

    public GameObject listView;
    public GameObject txtPageTitle;
    public GameObject trainingBoost;
    public AudioClip boughtClip;
 
    /// <summary>
    /// The list entry whose buy button was pressed, read later by the ad callbacks, OnBuyConfirm
    /// and PlayAnimAndBack.
    /// </summary>
    private ShopBaseItem currentItem;
    private List<ShopProductProxy> currentItems;
    /// <summary>
    /// Set in Start, where currentItems is created; RefreshContents does nothing before that.
    /// </summary>
    private bool started;
  
    private void RefreshContents()
    {
        if (started)
        {
            RefreshPage();
        }
    }

    /// <summary>
    /// Drops the pending selection and empties the list when the page closes.
    /// </summary>
    private void OnClosing()
    {
        currentItem = null;

        BasicList listComp = listView.GetComponentInChildren<BasicList>();
        listComp.Clear(false);
    }

    private void Start()
    {
        started = true;
        currentItems = new List<ShopProductProxy>(8);
        RefreshPage();
    }

    private void RefreshPage()
    {
        currentItem = null;
        Character current = CharacterManager.CurrentCharacter();

        UITools.SetLocalizedText(txtPageTitle, "ICI_DRINK_TRA");

        // The training category and id come from the shared UI context; only products whose
        // train_cat equals this category are kept.
        string trainingCategory = UIManager.Context.GetString("Training/Activity/TrainingCat");
        List<ShopProductProxy> boosts = Singleton<GameDatabase>.Instance.ShopDB.GetProductsByCategory(current.Weight, "ICI_DRINK_TRA");
        // Cleared on each refresh so repeated refreshes do not duplicate products; a null result
        // from the shop database leaves the list empty.
        currentItems.Clear();
        if (boosts != null)
        {
            foreach(ShopProductProxy boost in boosts)
            {
                if (boost.Details.train_cat == trainingCategory)
                    currentItems.Add(boost);
            }
        }

        string trainingId = UIManager.Context.GetString("Training/Activity/TrainingId");

        Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_TRAINING", "BoostView", current.Weight, trainingId);

        SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_BOOST_SHOP, false);
        PrefetchAds();

        // Item widgets are built in a coroutine rather than inline.
        StartCoroutine(BuildItemList());
    }

    private void PrefetchAds()
    {
        // Prefetches only when TagIsReady reports true for this tag.
        if (AdsManager.TagIsReady(ADS_TAG_TRAINING_BOOST))
        {
            AdsManager.Prefetch(ADS_TAG_TRAINING_BOOST);
        }
    }


    private IEnumerator BuildItemList()
    {
        // Waits until the end of the frame before touching the list.
        yield return new WaitForEndOfFrame();

        Character current = CharacterManager.CurrentCharacter();


        BasicList list = listView.GetComponentInChildren<BasicList>();
        list.Clear(false);


        DateTime currentTime = ChallengeClient.Now;

        CostMultipliersTable multipliers = Singleton<GameDatabase>.Instance.TrainingMultipliers; 
        // One multiplier, chosen by weight and training level, is applied to every product before
        // its availability check.
        int priceMul = multipliers.GetBoostMultiplier(current.Weight, current.trainingLevel);

        // Counts the entries actually added to the list.
        int index = 0;

        foreach (ShopProductProxy product in currentItems)
        {
            product.UpdateItemStatus(currentTime);
            product.SetCostMultiplier(priceMul);
            if (!product.IsAvailable())
                continue;

            // Paid items are always shown; free items only when the ad tag can be shown and an ad
            // is available. For example, a free product with no ad available is skipped and not
            // counted in index.
            if (!product.IsFree || (AdsManager.CanShowTag(ADS_TAG_TRAINING_BOOST) && AdsManager.AdAvailable(ADS_TAG_TRAINING_BOOST)))
            {
                GameObject go = list.Add(trainingBoost);
                ShopBaseItem item = go.GetComponent<ShopBaseItem>();

                // onClick is assigned, not added to, so each entry has exactly this one click
                // handler.
                UIEventListener.Get(item.btnBuy).onClick = OnShopBtnPressed;

                item.RefreshData(product);
                index++;
            }
        }

        list.DisableRange(index, list.Count);

        // Runs after all entries exist so each one can be checked against the character's current
        // boost.
        EnableDisableTrainingBoosts();
        list.ResetPosition(false);

        // With 3 entries, 3 <= 3, so the list centers on entry 3 / 2 = 1, the middle one; with 5
        // entries the centering component is enabled and the list centers on entry 0.
        if (list.Count <= MIN_ITEM_PER_PAGE)
        {
            list.CenterTo(list.Count / 2);
        }
        else
        {
            list.GetComponentInChildren<UICenterOnChild>().enabled = true;
            list.CenterTo(0);
        }
    }

    /// <summary>
    /// Checks each entry against the training activity and the boost the character already has for
    /// it; if the context has no training id, entries are left as built. Every list child is
    /// expected to carry a ShopTrainingBoost component.
    /// </summary>
    private void EnableDisableTrainingBoosts()
    {
        string trainingId = UIManager.Context.GetString("Training/Activity/TrainingId");

        if (trainingId != null)
        {
            Character current = CharacterManager.CurrentCharacter();
            TrainingBoost oldBoost = current.GetTrainingBoost(trainingId);
            TrainingActivity trainer = Singleton<TrainingManager>.Instance.GetSubActivityById(trainingId);

            foreach (GameObject item in listView.GetComponentInChildren<BasicList>())
            {
                ShopTrainingBoost buyItem = item.GetComponent<ShopTrainingBoost>();
                buyItem.CheckItemEnabled(trainer, oldBoost);
            }
        }
    }

    private void OnShopBtnPressed(GameObject buyButton)
    {
        // The entry is found by walking up from the button, and it is kept so later asynchronous
        // steps know which product was chosen.
        ShopBaseItem itemUI = NGUITools.FindInParents<ShopBaseItem>(buyButton);
        currentItem = itemUI;

        if (itemUI.product.IsFree) 
        {
            StartCoroutine(ShowAdvertisement());
        }
        else
        {
            GameActivities.BeginPurchase(itemUI.product.price, OnBuyConfirm);
        }
    }

    /// <summary>
    /// Shows the sponsored banner, blocks input, fades music and waits one second, then subscribes
    /// to onAdClosed and shows the ad. If ShowTag returns false, OnAdsClosed runs directly so the
    /// banner, music and input are still restored.
    /// </summary>
    private IEnumerator ShowAdvertisement()
    {
        GameObject sponsoredBy = UIManager.Find("SponsoredBy");
        sponsoredBy.SetActive(true);

        UITools.SetLocalizedText(sponsoredBy, "TXT_item_sponsored");

        UIManager.Instance.InputControl.Push();

        JukeBox.Get().FadeOutMusic(false);
        yield return new WaitForSeconds(1.0f);

        // Subscribed before the ad is shown so its close event cannot be missed.
        SingletonMonobehavior<AdsManager>.Instance.onAdClosed += OnAdsClosed;

        if (!AdsManager.ShowTag(ADS_TAG_TRAINING_BOOST))
        {
            OnAdsClosed();
        }
    }

    private void OnAdsClosed()
    {
        // Unsubscribing first makes the handler run once per shown ad.
        SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= OnAdsClosed;

        JukeBox.Get().FadeInMusic();
        UIManager.Find("SponsoredBy").SetActive(false);
        // Matches the Push in ShowAdvertisement.
        UIManager.Instance.InputControl.Pop();

        // Only a completed video continues to the purchase; a failed ad shows an alert; any other
        // outcome ends silently.
        if (AdsManager.IsVideoCompleted())
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", "Vungle", "SponsoredBoost");
            GameActivities.BeginPurchase(currentItem.product.price, OnBuyConfirm);
        }
        else if(AdsManager.IsFailed())
        {
             UIManager.ShowLocalizedAlert("TXT_ads_not_shown", null, "OnDialogClosed"); 
        }
    }
    
    /// <summary>
    /// Builds the buy command with the character id, the training id and the coin and gem cost
    /// recorded in LastPrice by the purchase flow; only a completion handler is attached.
    /// </summary>
    private void OnBuyConfirm()
    {
    	ChallengeCommand buyCmd = new ShopItemBuy(currentItem.product);
        Character current = CharacterManager.CurrentCharacter();

        buyCmd.SetArg("character_id", current.id);
        buyCmd.SetArg("training_id", UIManager.Context.GetString("Training/Activity/TrainingId"));
        buyCmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        buyCmd.SetArg("cost.gems", GameActivities.LastPrice.gems);

        buyCmd.OnComplete += HandleBuySuccess;
        buyCmd.Send();
    }

    private void HandleBuySuccess(AsyncCommand command)
    {
        ShopItemBuy buyCmd = command as ShopItemBuy;
        // The product is read back from the command rather than from currentItem.
        ShopProductProxy proxy = buyCmd.Product;

        JsonObject json = buyCmd.GetJsonObject(); 

        // The cost key joins weight category and train_cat, e.g. weight_category "A" and train_cat
        // "B" give "A_BOOST_B".
        GameActivities.ApplyPriceCost("Training", proxy.Details.weight_category + "_BOOST_" + proxy.Details.train_cat);
		GameActivities.ApplyInstantActions(proxy.Details);
        NGUITools.PlaySound(boughtClip);
        
        //Stats
        Singleton<PlayerData>.Instance.Stats.UpdateItemsBought(proxy);
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.ITEM_BOUGHT, proxy);

        // Stock comes from the server response, defaulting to 0 when the field is missing.
        proxy.UpdateCurrentStock(json.ParseInt("stock", 0));

        StartCoroutine(PlayAnimAndBack(proxy));

        string trainingId = UIManager.Context.GetString("Training/Activity/TrainingId");
        Analytics.SendValueEvent(Analytics.EventArea.GP, "BOXER_TRAINING", "BoostBuy", proxy.Details.weight_category, trainingId, proxy.ID);

        PrefetchAds();
    }

    /// <summary>
    /// Plays the bought animation and blocks input for 0.25 seconds, then goes back one screen for
    /// instant training items or two for consumables; other items stay on this page. Input is
    /// popped in every case.
    /// </summary>
    private IEnumerator PlayAnimAndBack(ShopProductProxy product)
    {
        currentItem.GetComponent<ShopBaseItem>().PlayBoughtAnimation();

        UIManager.Instance.InputControl.Push();
        yield return new WaitForSeconds(0.25f);

        if(product.Details.itemClass == ShopItemClass.InstantTraining)
        {
        //Going back
            UIManager.Instance.Back(1);
        }
        else if (product.Details.type == ShopItemType.Consumable)
        {
    		UIManager.Instance.Back(2);
    	}
        UIManager.Instance.InputControl.Pop();
    }
}
