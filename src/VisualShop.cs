/*
 * Shows the visual products for the weight category and tab category stored in the UI context,
 * keeps only those currently available, and handles buying them. Start wires the "ibtn_buy" button
 * of every row that exists at that point, then RefreshPage sets the title and fills the list. The
 * buy flow captures the product and its row in the command's completion delegate, so
 * HandleBuySuccess uses the product actually bought even if currentItem changes meanwhile. It then
 * updates stock, adds the item to the inventory and, while the character editor is active, equips
 * it. RefreshItems reruns the status updates at the end of the frame so that stock changes show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VisualShop : MonoBehaviour {
    public GameObject listView;
    public TabBar tabs;
    public AudioClip boughtClip;

    UIArrayListWrapped arrayList;
    ShopBaseItem currentItem;
    ShopProductProxy boughtProduct;
    ShopBaseItem boughtRow;
    string currentWeightCategory;
    bool started = false;

    private void RefreshContents()
    {
        if (started)
            RefreshPage();
    }

    void OnChangePanel()
    {
        currentItem = null;
        UIManager.Context.SetString("Shop/Category", null);
    }

    void OnTabChanged(string tab, bool active)
    {
        if (!active)
            return;

        ChangeProductList(tab);
    }

	/// <summary>
	/// One list instance, reused and cleared on each build and handed to the wrapped list as its
	/// contents.
	/// </summary>
	List<ShopProductProxy> availableProducts;

    void Start()
    {
		availableProducts = new List<ShopProductProxy>(10);

		tabs.tabEventDelegate += OnTabChanged;

        arrayList = listView.GetComponentInChildren<UIArrayListWrapped>();

        started = true;

        // Buttons are wired once, on the rows that exist at Start, and each row must have an
        // "ibtn_buy" child.
        foreach (Transform item in arrayList.transform)
        {
            UIEventListener.Get(item.FindChild("ibtn_buy").gameObject).onClick = OnShopBtnPressed;
        }

        RefreshPage();
    }

    void RefreshPage()
    {
        currentItem = null;
        currentWeightCategory = UIManager.Context.GetString("Shop/WeightCategory");
        string currentCategory = UIManager.Context.GetString("Shop/Category");

        tabs.SetCurrentSelection(currentCategory);

        // page title
        string txtCat = TextManager.GetText(currentWeightCategory);
        string txt = string.Format("{0} ({1})", TextManager.GetText("TXT_shop"), txtCat);

        UITools.SetLabelText(transform, "ANCHOR_RIGHT/txt_pageTitle", txt, false);

        ChangeProductList(currentCategory);

        string from = UIManager.Instance.From;
        // The equip help screen appears only when the shop was not opened from ShopMenu.
        if (from != "ShopMenu")
        {
            SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_SHOP_EQUIP, false);
        }
    }

    void ChangeProductList(string category)
    {
		List<ShopProductProxy> products = Singleton<GameDatabase>.Instance.ShopDB.GetProductsByCategory(currentWeightCategory, category);
        BuildItemList(products);

        string from = UIManager.Instance.From;

        if (from == "ShopMenu")
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "SHOP", "ViewCat", currentWeightCategory, category);
        else
            Analytics.SendDesignEvent(Analytics.EventArea.GP, "BOXER_EQUIP", "ShopView", currentWeightCategory, category);
    }

    void BuildItemList(List<ShopProductProxy> shopItems)
    {
		availableProducts.Clear ();
		
		DateTime currentTime = ChallengeClient.Now;
		
		foreach ( ShopProductProxy product in shopItems)
		{
			// update item status and add to the available list if it is available
			product.UpdateItemStatus( currentTime );
			// No cost multiplier is applied here, and free products are not hidden.
			if( product.IsAvailable() ) 
				availableProducts.Add(product);
		}

        arrayList.Contents = availableProducts;
    }

    IEnumerator RefreshItems()
    {
        yield return new WaitForEndOfFrame();

		DateTime currentTime = ChallengeClient.Now;
		
		foreach ( ShopProductProxy product in availableProducts )
		{
			// update item status
			product.UpdateItemStatus( currentTime );
		}

        arrayList.Refresh();
    }

    void OnShopBtnPressed(GameObject buyButton)
    {
        ShopBaseItem item = NGUITools.FindInParents<ShopBaseItem>(buyButton);

        currentItem = item;

        GameActivities.BeginPurchase(item.product.price, OnBuyConfirm);
    }


    void OnBuyConfirm()
    {
        ShopBaseItem row = currentItem.GetComponent<ShopBaseItem>();
        ShopProductProxy product = row.product;
        ChallengeCommand cmd = new ShopItemBuy(product);

        // character_id is sent only while the character's visual editor is active.
        if (Singleton<CharacterManager>.Instance.VisualChanger.IsEditing)
        {
            cmd.SetArg("character_id", CharacterManager.CurrentCharacter().id);
        }

        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);

        // The delegate captures this call's product and row. The fields are set only when the
        // command completes, just before the handler reads them.
        cmd.OnComplete += delegate(AsyncCommand c) { boughtProduct = product; boughtRow = row; HandleBuySuccess(c); };

        cmd.Send();
    }

    void HandleBuySuccess(AsyncCommand command)
    {
        ShopProductProxy product = boughtProduct;
        BC_Json.JsonObject jsonRoot = command.GetJsonObject();

        // Update stock
        product.UpdateCurrentStock(jsonRoot.ParseInt("stock", 0));
        product.Bought = true;

        // The animation is skipped when the row now holds a different product.
        if (boughtRow != null && boughtRow.product == product)
            boughtRow.PlayBoughtAnimation();

        GameActivities.ApplyPriceCost("VisualItem", product.Details.weight_category + product.Details.category);

        Singleton<PlayerData>.Instance.Stats.UpdateVisualBought(product, UIManager.Instance.From);

        // The returned inventory item is what gets equipped below.
        VisualItem item = Singleton<PlayerData>.Instance.Inventory.AddProduct(product, product.Quantity);

        // Notify the item bought event
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.ITEM_BOUGHT, product);

        // Feedback
        NGUITools.PlaySound(boughtClip);

        // Update stock information
        StartCoroutine("RefreshItems");

        if (Singleton<CharacterManager>.Instance.VisualChanger.IsEditing)
            Singleton<CharacterManager>.Instance.VisualChanger.Equip(product.Details.itemClass, item);
    }
}
