/*
 * Drives the world-marketplace screen. It lists boxers for the selected weight tab through the
 * shared WorldMarketplace adapter, opens a details view, and buys a listing. Tab changes and
 * refreshes call FetchNewBoxers, which hides the empty notice; the notice shows again when the
 * adapter reports a change with no items. Buying first checks free slots, then starts
 * GameActivities.BeginPurchase with MakePurchase as its callback. lastSelection links the clicked
 * row to the buy response handlers.
 */
using UnityEngine;

public class WorldMarket : MonoBehaviour
{
    public GameObject scrollView;
    public GameObject pageTitle;
    public GameObject detailsView;
    public TabBar tabs;

    public AudioClip boughtClip;

    private GameObject no_boxers;
    private GameObject lastSelection;
    private bool started = false;
    private bool refreshContents = false;
    private ListView listView;
    private WorldMarketplace shopItems;

    void Awake()
    {
        // The adapter is shared through CharacterManager, so the subscription made here is removed
        // in OnDestroy.
        shopItems = Singleton<CharacterManager>.Instance.WorldMarket;
        if (shopItems != null)
        {
            shopItems.onDataSetChanged += HandleonDataSetChanged;
        }
    }

    void Start()
    {
        listView = GetComponent<ListView>();
        listView.SetScrollView(scrollView);
        listView.adapter = shopItems;
        tabs.tabEventDelegate += OnCategoryChanged;
        no_boxers = transform.Find("no_boxers").gameObject;

        started = true;
        // Set so the first RefreshCategory fetches listings once a tab is selected.
        refreshContents = true;
        RefreshCategory();
    }

    void OnDestroy()
    {
        // The adapter is detached so the shared WorldMarketplace no longer points at this
        // destroyed ListView.
        listView.adapter = null;
        if (shopItems != null)
        {
            shopItems.onDataSetChanged -= HandleonDataSetChanged;
        }
    }

    void HandleonDataSetChanged(bool force)
    {
        if (shopItems.Count == 0)
        {
            ShowNoBoxer(true);
        }
    }

    /// <summary>
    /// Clears the selected row and marks the list for a new fetch on the next RefreshContents.
    /// </summary>
    void OnChangePanel()
    {
        lastSelection = null;
        refreshContents = true;
    }
    
    void ShowNoBoxer(bool show)
    {
        no_boxers.SetActive(show);
        if (show)
            no_boxers.GetComponentInChildren<TextBaloon>().SetLocalizedText("TXT_shop_noboxers");
        else
            SingletonMonobehavior<Tutorial>.Instance.ShowHelpScreem(TutorText.HELP_BUYWORLD, false);
    }

    void RefreshContents()
    {
        if (started)
        {
            RefreshCategory();
        }
    }

    void RefreshCategory()
    {
        // Nothing is fetched until a tab is selected and a refresh has been requested.
        if ((tabs.selection != null) && refreshContents)
        {
           FetchNewBoxers();
        }
    }

    void OnCategoryChanged(string tab, bool active)
    {
        if (active)
        {
            FetchNewBoxers();
        }
    }

    void FetchNewBoxers()
    {
        // Clearing the flag makes repeated RefreshContents calls do nothing until OnChangePanel
        // sets it again.
        refreshContents = false;
        ShowNoBoxer(false);
        shopItems.FetchNewBoxers(tabs.selection);
        Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_WORLD", "View", tabs.selection);
    }

    void OnMarketInfo(GameObject obj)
    {
        lastSelection = obj;
        // The listing is read from the CharacterMarketplaceItem under the clicked row.
        WorldMarketData data = obj.GetComponentInChildren<CharacterMarketplaceItem>().item;

        UIManager.Context.SetObject("CharacterViewData", data.character);
        UIManager.ShowView(detailsView, UIManager.OpenMode.SubPanel, null);
        Analytics.SendDesignEvent(Analytics.EventArea.GP, "MARKET_WORLD", "Boxer_Info", "View");
    }

    void OnMarketBuy(GameObject obj)
    {
        lastSelection = obj;
        // If there are not enough free slots, no purchase starts.
        if (GetComponent<BoxerSlotCheck>().CheckEnoughtSlots())
        {
            WorldMarketData cItem = lastSelection.GetComponentInChildren<CharacterMarketplaceItem>().item;
            GameActivities.BeginPurchase(cItem.price, MakePurchase);
        }
    }

    void MakePurchase()
    {
        WorldMarketData cItem = lastSelection.GetComponentInChildren<CharacterMarketplaceItem>().item;
        BuyUserMadeCharacter query = new BuyUserMadeCharacter(cItem);
        // The cost sent is whatever GameActivities.LastPrice holds when MakePurchase runs.
        query.SetArg("cost.coins", GameActivities.LastPrice.coins);
        query.SetArg("cost.gems", GameActivities.LastPrice.gems);
        query.OnComplete += HandleBuyCommandNotifySuccess;
        query.OnFailure += HandleBuyCommandNotifyFailure;
        query.Send();
    }

    private void HandleBuyCommandNotifyFailure(AsyncCommand command)
    {
        // This handler reads CharacterMarketplaceItem from the selected object or its children,
        // as OnMarketBuy does.
        CharacterMarketplaceItem cmp_item = lastSelection.GetComponentInChildren<CharacterMarketplaceItem>();
        switch (command.Status)
        {
            // Statuses 2003 and 2004 are treated as the listing no longer being available: the row
            // is marked sold, redrawn and an alert shown. Any other status is logged and the
            // generic server error dialog is shown.
            case 2003:
            case 2004:
                cmp_item.item.sold = true;
                cmp_item.Refresh();
                string warn = TextManager.GetText("TXT_error_mktplace_not_avail");
                UIManager.ShowAlert(warn, gameObject, "OnDialogClosed");
                break;
            default:
                DbgUtil.Error("Invalid world marketplace error " + command.Status, new object[] { });
                GameManager.Instance.ShowServerErrorDialog();
                break;
        }
    }

    private void HandleBuyCommandNotifySuccess(AsyncCommand command)
    {
        CharacterMarketplaceItem cmp_item = lastSelection.GetComponentInChildren<CharacterMarketplaceItem>();
        // The bought row is marked hired and redrawn before the new character is added.
        cmp_item.item.hired = true;
        cmp_item.Refresh();

        // The bought character is parsed from the server's reply, not from the listing.
        Character character = BC_Json.utils.ParseCharacter(command.GetJsonObject(), true, true);

        // The price is applied only after the server confirms the purchase, tagged with the
        // listing's category.
        GameActivities.ApplyPriceCost("Market", "WORLD_" + cmp_item.item.category);
        Singleton<CharacterManager>.Instance.AddCharacter(character);
        Singleton<PlayerData>.Instance.Stats.UpdateWorldMarketBuy(character.Weight);
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_BOUGTH, character);

        NGUITools.PlaySound(boughtClip);

        SingletonMonobehavior<Tutorial>.Instance.ShowTutor(TutorText.HELP_BOXER_HIRED);
        Analytics.SendValueEvent(Analytics.EventArea.GP, "MARKET_WORLD", "Buy", character.Weight);
        Analytics.Source("energy", character.energy.value, "Market", character.Weight);        
    }

}
