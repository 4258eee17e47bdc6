/*
 * Energy bar shop: lists ICI_BAR products for the character's weight in a wrapped scroll list and
 * handles paid and ad-sponsored purchases. Refresh loads products, and BuildItemList keeps the
 * available ones (free ones only when the ad tag can be shown) in currentItems, which becomes the
 * scroll list contents. OnBuyItem records currentProduct and selectedItem; paid products go
 * through the checks in OnBuyRequest, free ones show an ad first, and both reach PostBuyCommand.
 * On success RefreshItems prunes entries that are no longer shown; on failure the status picks the
 * alert and the page is rebuilt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class EnergyShop : MonoBehaviour
{
    private const string ADS_TAG_ITEM_ENERGY = "6808473a";
    /// <summary>
    /// Command status that HandleBuyFailure treats as out of stock; every other status shows the
    /// generic server error dialog.
    /// </summary>
    private const int NO_STOCK = 2003;

    public UIArrayListWrapped scrollList;
    public GameObject txtPageTitle;
    public GameObject sponsoredBy;
    public AudioClip boughtClip;

    private bool started;
    private ShopProductProxy currentProduct;
    /// <summary>
    /// The product and widget of the pending purchase; both are reset by Refresh and OnChangePanel.
    /// </summary>
    private GameObject selectedItem;

    private List<ShopProductProxy> currentItems;

    private void Start()
    {
        currentItems = new List<ShopProductProxy>();
        started = true;
        Refresh();
    }

    private void RefreshContents()
    {
        // The view event is sent on every call, even before Start has run.
        Analytics.SendDesignEvent(Analytics.EventArea.GP, "ENERGY", "View", CharacterManager.CurrentCategory());

        if (started)
            Refresh();
    }

    private void OnChangePanel()
    {
        currentProduct = null;
        selectedItem = null;
    }

    private void OnClosePanel()
    {
        UIManager.Instance.Back(1);
    }

    private void Refresh()
    {
        currentProduct = null;
        selectedItem = null;

        UITools.SetLocalizedText(txtPageTitle, "ICI_BAR");
        string characterWeight = CharacterManager.CurrentCharacter().Weight;

        List<ShopProductProxy> items = Singleton<GameDatabase>.Instance.ShopDB.GetProductsByCategory(characterWeight, "ICI_BAR");
        // With a null or empty result BuildItemList is skipped, so currentItems and the scroll
        // list keep their previous contents.
        if (items != null && items.Count > 0)
        {
            BuildItemList(items);
        }

        PrefetchAds();
    }

    private void BuildItemList(List<ShopProductProxy> shopItems)
    {
        DateTime now = ChallengeClient.Now;
        currentItems.Clear();

        foreach (ShopProductProxy product in shopItems)
        {
            product.UpdateItemStatus(now);

            if (product.IsAvailable())
            {
                if (!product.IsFree)
                    currentItems.Add(product);
                else if (AdsManager.CanShowTag(ADS_TAG_ITEM_ENERGY))
                    currentItems.Add(product);
            }
        }

        // The same list instance is assigned on every rebuild.
        scrollList.Contents = currentItems;
    }

    private void RefreshItems()
    {
        DateTime now = ChallengeClient.Now;
        bool needsRefresh = false;

        // Iterates backwards so RemoveAt does not shift unvisited items; with 3 items, removing
        // index 2 leaves indices 1 and 0 valid.
        for (int i = currentItems.Count - 1; i >= 0; i--)
        {
            currentItems[i].UpdateItemStatus(now);

            if (!currentItems[i].IsAvailable())
            {
                currentItems.RemoveAt(i);
                needsRefresh = true;
            }
            else if (currentItems[i].IsFree && !AdsManager.CanShowTag(ADS_TAG_ITEM_ENERGY))
            {
                currentItems.RemoveAt(i);
                needsRefresh = true;
            }
        }

        // Contents are reassigned only when at least one item was removed.
        if(needsRefresh)
            scrollList.Contents = currentItems;
    }

    private void OnBuyItem(ShopEnergyBar item)
    {
        currentProduct = item.product;
        selectedItem = item.gameObject;

        if (item.product.IsFree)
        {
            // Starts the purchase flow at zero price with no callback before the ad; the real
            // price and PostBuyCommand are passed later from OnAdsClosed.
            GameActivities.BeginPurchase(VirtualCurrency.Zero, null);
            StartCoroutine(ShowAdvertisement());
        }
        else
        {
            OnBuyRequest(currentProduct);
        }
    }

    /// <summary>
    /// Shows the banner, fades music and waits one second before subscribing and showing the ad; if
    /// ShowTag returns false, OnAdsClosed runs at once to restore banner and music.
    /// </summary>
    private IEnumerator ShowAdvertisement()
    {
        sponsoredBy.SetActive(true);
        UITools.SetLocalizedText(sponsoredBy, "TXT_item_sponsored");

        JukeBox.Get().FadeOutMusic(false);
        yield return new WaitForSeconds(1.0f);

        SingletonMonobehavior<AdsManager>.Instance.onAdClosed += OnAdsClosed;

        if (!AdsManager.ShowTag(ADS_TAG_ITEM_ENERGY))
        {
            OnAdsClosed();
        }
    }

    private void OnAdsClosed()
    {
        SingletonMonobehavior<AdsManager>.Instance.onAdClosed -= OnAdsClosed;

        JukeBox.Get().FadeInMusic();
        sponsoredBy.SetActive(false);

        // Only a completed video continues to the purchase; a failed ad shows an alert; any other
        // outcome ends silently.
        if (AdsManager.IsVideoCompleted())
        {
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "MONEY_ADS", "Vungle", "SponsoredEnergy");
            GameActivities.BeginPurchase(currentProduct.price, PostBuyCommand);
        }
        else if (AdsManager.IsFailed())
        {
            UIManager.ShowLocalizedAlert("TXT_ads_not_shown", null, "OnDialogClosed");
        }
    }

    /// <summary>
    /// Sends the purchase with the character id and the cost recorded in LastPrice, with both
    /// success and failure handlers attached.
    /// </summary>
    private void PostBuyCommand()
    {
        ChallengeCommand buyCmd = new ShopItemBuy(currentProduct);
        Character current = CharacterManager.CurrentCharacter();

        buyCmd.SetArg("character_id", current.id);
        buyCmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        buyCmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
        
        buyCmd.OnComplete += HandleBuySuccess;
        buyCmd.OnFailure += HandleBuyFailure;
        buyCmd.Send();
    }
    
    /// <summary>
    /// Uses currentProduct and selectedItem set in OnBuyItem, so they must still be set when the
    /// command completes.
    /// </summary>
    private void HandleBuySuccess(AsyncCommand command)
    {
        GameActivities.ApplyPriceCost("EnergyShop", currentProduct.Details.weight_category);
		GameActivities.ApplyInstantActions(currentProduct.Details);

        selectedItem.GetComponent<ShopEnergyBar>().PlayBoughtAnimation();

        NGUITools.PlaySound(boughtClip);

        //Stats
        Singleton<PlayerData>.Instance.Stats.UpdateItemsBought(currentProduct);
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.ITEM_BOUGHT, currentProduct);

        Analytics.SendValueEvent(Analytics.EventArea.GP, "ENERGY", "Buy", currentProduct.Details.weight_category, currentProduct.ID);
        RefreshItems();

        PrefetchAds();
    }

    private void PrefetchAds()
    {
        if (AdsManager.TagIsReady(ADS_TAG_ITEM_ENERGY))
        {
            AdsManager.Prefetch(ADS_TAG_ITEM_ENERGY);
        }

    }
   
    /// <summary>
    /// Rechecks availability at the current server time, then the level limit: a level 4 character
    /// and a limit_level of 5 gets the restriction message; otherwise the purchase flow starts with
    /// PostBuyCommand as its callback.
    /// </summary>
    public void OnBuyRequest(ShopProductProxy shopProduct)
    {
        shopProduct.UpdateItemStatus(ChallengeClient.Now);
        
        if(!shopProduct.IsAvailable())
        {
            UIManager.ShowAlert(TextManager.GetFormattedText("TXT_shop_not_avail"), shopProduct, "OnDialogClosed");
        }
        else
        {

            Character current = CharacterManager.CurrentCharacter();
            ShopItem item = shopProduct.Details;
            if (current.level < item.limit_level)
            {
                string restrictionMsg = GameActivities.BuildLimitConstraintMessage(current, shopProduct.Details);
                UIManager.ShowAlert(restrictionMsg, null, "OnDialogClosed");
            }
            else
            {
                GameActivities.BeginPurchase(shopProduct.price, PostBuyCommand);
            }
        }
    }

    /// <summary>
    /// Updates the product's status from the failure JSON, shows an alert chosen by status, then
    /// rebuilds the whole page with Refresh.
    /// </summary>
    public void HandleBuyFailure(AsyncCommand command)
    {
        int commandStatus = command.Status;

        ShopItemBuy buyCmd = command as ShopItemBuy;
        ShopProductProxy proxy = buyCmd.Product;

        proxy.UpdateItemStatusFromJSON(command.GetJsonObject());

        string failMessage;

        switch (commandStatus)
        {
            case NO_STOCK:
                failMessage = TextManager.GetFormattedText("TXT_shop_not_avail");
                UIManager.ShowAlert(failMessage, proxy, "OnDialogClosed");
                break;

            default:
                DbgUtil.Error("Invalid energy shop error: " + command.Status);
                GameManager.Instance.ShowServerErrorDialog();
                break;
        }

        Refresh();
    }
}
