/*
 * Shows one shop product as a row. It keeps a product proxy and writes the product's icon,
 * description, level requirement, price and buy-button label into child UI objects. RefreshData
 * can be called before or after Unity's Start: before Start it only stores the proxy, and Start
 * then calls Refresh itself. Refresh is virtual, so subclasses call the base and then fill their
 * own fields. FillPrice places the coin and gem labels according to which amounts are nonzero.
 * PlayBoughtAnimation runs a tween on the "flash" child, and the tween hides that child when it
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using static VirtualCurrency;

public class ShopBaseItem : MonoBehaviour {
    protected ShopProductProxy proxy;
	protected GameObject flashSprite;
	
	public GameObject animPrefab;
    public GameObject imgIcon;
    public GameObject price;
    public GameObject btnBuy;
    public GameObject boxerLevel;
    public GameObject txtDesc;
	public GameObject statsBar;

    /// <summary>
    /// These are slot positions for the price labels: the left and right slots are used when both
    /// currencies show, and the centre slot is used when only one shows.
    /// </summary>
    static readonly Vector3 leftPrice = new Vector3(0, 0, 0);
    static readonly Vector3 rightPrice = new Vector3(285, 0, 0);
    static readonly Vector3 centerPos = new Vector3(128, 0, 0) + Vector3.zero;

	/// <summary>
	/// Set by Start. Until then, RefreshData must not touch flashSprite or rebuild the UI.
	/// </summary>
	bool started = false;

	void Start() 
	{
		// Start needs a child named "flash", because the call reads .gameObject from whatever
		// FindChild returns.
		flashSprite = transform.FindChild ("flash").gameObject;

		started = true;

		Refresh ();
	}

    public ShopProductProxy product
    {
        get { return proxy; }
    }

    /// <summary>
    /// Reads through proxy, so it is only valid after RefreshData has assigned a product.
    /// </summary>
    public ShopItem item
    {
        get { return proxy.Details; }
    }

    public void RefreshData(ShopProductProxy shopProduct)
    {
        proxy = shopProduct;
		// Before Start, the refresh is deferred, because Start calls Refresh with whatever proxy
		// is set by then.
		if (started)
		{
        	Refresh();
		}
    }

    public virtual void FillDescription(ShopItem shopItem)
    {
        UITools.SetLocalizedText(txtDesc, shopItem.item_base_id, 0);
    }

    public virtual void Refresh()
    {
		// With no product assigned yet, all widgets are left as they are.
		if (proxy == null)
			return;

        ShopItem info = proxy.Details;

        // set icon
        UITools.ChangeSprite(imgIcon, info.icon, true, true);

        if (txtDesc != null)
        {
            FillDescription(info);
        }

        if (boxerLevel != null)
        {
            // A limit_level of 0 or below means there is no level requirement, so the level badge
            // is hidden.
            boxerLevel.SetActive(item.limit_level > 0);

            if (item.limit_level > 0)
            {
                UITools.SetLabelValue(boxerLevel, "txt_boxer_level", item.limit_level);
            }
        }

        // prices
        btnBuy.SetActive(true);

        // A product counts as free only when both its coin price and its gem price are 0. In that
        // case the "sponsored" marker replaces the price and the button reads as free.
        if (!proxy.IsFree)
        {
            price.SetActive(true);
            UITools.SetActive(transform, "sponsored", false);
            UITools.SetLocalizedText(btnBuy, "TXT_buy", 0);

            FillPrice(proxy.price);
        }
        else
        {
            price.SetActive(false);
            UITools.SetActive(transform, "sponsored", true);

            UITools.SetLocalizedText(btnBuy, "TXT_free", 0);
        }

		if( statsBar != null)
		{
			// The statsBar object must carry a ConsumableBar component.
			statsBar.GetComponent<ConsumableBar>().UpdateBar(item.actions);
		}
    }

    protected void FillPrice(Credits itemPrice)
    {
        Transform coins = price.transform.FindChild("coins");
        Transform dollars = price.transform.FindChild("dollars");

        price.SetActive(true);

        // Picks a layout from the two amounts. With 50 coins and 2 gems, dollars go to x=0 and
        // coins to x=285. With 50 coins and 0 gems, only coins show, centred at x=128. Any other
        // case, including 0 coins and 0 gems, shows only the gem label, centred.
        if (itemPrice.coins > 0 && itemPrice.gems > 0)
        {
            coins.gameObject.SetActive(true);
            dollars.gameObject.SetActive(true);

            dollars.localPosition = leftPrice;
            coins.localPosition = rightPrice;

            UITools.SetLabelDecrement(coins, "txt_coins", itemPrice.coins);
            UITools.SetLabelDecrement(dollars, "txt_dollars", itemPrice.gems);
        }
        else if (itemPrice.coins > 0)
        {
            dollars.gameObject.SetActive(false);
            coins.gameObject.SetActive(true);

            coins.localPosition = centerPos;
            UITools.SetLabelDecrement(coins, "txt_coins", itemPrice.coins);
        }
        else
        {
            coins.gameObject.SetActive(false);
            dollars.gameObject.SetActive(true);

            dollars.localPosition = centerPos;
            UITools.SetLabelDecrement(dollars, "txt_dollars", itemPrice.gems);
        }
    }

    /// <summary>
    /// Fills the stats children in order, one per stat that each action's descriptor sets, using
    /// that action's upgrade value at itemLevel as a percentage. Leftover children are hidden. For
    /// example, two actions that set two stats each fill children 0 to 3 and hide the rest. The
    /// stats object needs at least as many children as there are set stats.
    /// </summary>
    protected void FillUpgradableActions(GameObject stats, List<ItemAction> itemActions, int itemLevel)
    {
        int currentChild = 0;

        for (int i = 0; i < itemActions.Count; ++i)
        {
            ItemAction action = itemActions[i];

            for (int j = 0; j < CharacterAttributes.numStats; ++j)
            {
                if (action.descriptor.IsStatSet(j))
                {
                    Transform child = stats.transform.GetChild(currentChild);

                    child.gameObject.SetActive(true);
                    child.GetComponent<StatModifierIcon>().percentage = true;
                    child.GetComponent<StatModifierIcon>().SetData(CharacterAttributes.stats[j], action.updgradeValues[itemLevel]);

                    currentChild++;
                }
            }
        }

        for (; currentChild < stats.transform.childCount; ++currentChild)
        {
            stats.transform.GetChild(currentChild).gameObject.SetActive(false);
        }
    }

	public void PlayBoughtAnimation()
	{
		// flashSprite is assigned only in Start, so before Start this does nothing.
		if( flashSprite != null){
			flashSprite.SetActive(true);
			UITweener tweener = flashSprite.GetComponent<UITweener>();
			// When the tween finishes, OnFlashFinished deactivates the flash object again.
			tweener.onFinished = OnFlashFinished;
			
			tweener.Play(true);
			tweener.Reset();
		}
	}
	
	void OnFlashFinished(UITweener tw)
	{
		tw.gameObject.SetActive(false);
	}
}
