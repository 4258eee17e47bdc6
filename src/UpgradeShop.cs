/*
 * Lists the player's inventory items in the selected tab category and for the current character's
 * weight, so they can be upgraded, and runs the upgrade purchase. The tab stored in
 * "Shop/Category" is preselected, tabs with no owned items are disabled, and each tab switch
 * filters the inventory again into the wrapped list. OnUpdgradeItem stores the pressed row in
 * currentItem and starts a purchase at the item's upgrade price. UpgradeRequest then posts the
 * item and its next level with the confirmed cost. On completion the visual is upgraded, the cost
 * is applied, and the row is refreshed and animated.
 */
using UnityEngine;
using System.Collections.Generic;
using static VirtualCurrency;
using BC_Json;
using ICSharpCode.SharpZipLib.Zip;

public class UpgradeShop : MonoBehaviour {
    public GameObject listView;
    public TabBar tabs;
    public AudioClip boughtClip;

    /// <summary>
    /// The row being upgraded, shared by the three purchase callbacks. A new press before
    /// completion replaces it, and the callbacks then act on the new row.
    /// </summary>
    GameObject currentItem;
    bool started = false;
    List<VisualItem> upgradableItems;

    private void RefreshContents()
    {
        if (started)
            RefreshPage();
    }

    void OnClosing()
    {
        currentItem = null;
        // Clearing the category means the next opening does not preselect the old tab.
        UIManager.Context.SetString("Shop/Category", null);
    }

    void OnTabChanged(string tab, bool active)
    {
        // Tab events also fire on deactivation; only the newly active tab rebuilds the list.
        if (!active)
            return;

        ChangeProductList();
    }

    void Start()
    {
        tabs.tabEventDelegate += OnTabChanged;

        started = true;
        RefreshPage();
    }

    void RefreshPage()
    {
        currentItem = null;

        Inventory inventory = Singleton<PlayerData>.Instance.Inventory;
        string currentCategory = UIManager.Context.GetString("Shop/Category");
        if (currentCategory != null)
            tabs.SetCurrentSelection(currentCategory);

        // A tab is enabled only when the inventory holds at least one item in that category.
        tabs.EnableTabs(cat => inventory.GetCount(cat) > 0, true);

        ChangeProductList();
    }

    void ChangeProductList()
    {
        string currentCategory = tabs.selection;
        string weightCategory = CharacterManager.CurrentCharacter().Weight;

        Inventory inventory = Singleton<PlayerData>.Instance.Inventory;
        upgradableItems = inventory.Filter((VisualItem v) =>
        {
            return v.category == currentCategory && v.weight == weightCategory;
        });

        UIArrayListWrapped arrayList = listView.GetComponentInChildren<UIArrayListWrapped>();
        arrayList.Contents = upgradableItems;
    }

    void OnUpdgradeItem(GameObject item)
    {
        currentItem = item;
        VisualItem visual = item.GetComponent<UpgradableItem>().visual;
        Credits price = visual.GetUpgradePrice();


        GameActivities.BeginPurchase(price, UpgradeRequest);
    }

    void UpgradeRequest()
    {
        // The request sends the item's id and the level it is moving to, together with the
        // confirmed coin and gem cost.
        ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/me/upgrade_item");

        VisualItem visual = currentItem.GetComponent<UpgradableItem>().visual;

        cmd.SetArg("item", visual.proxy.ID);
        cmd.SetArg("itemLevel", visual.nextLevel);

        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);

        cmd.OnComplete += OnUpgradeSuccess;

        cmd.Send();
    }

    void OnUpgradeSuccess(AsyncCommand cmd)
    {
        VisualItem visual = currentItem.GetComponent<UpgradableItem>().visual;

        Singleton<CharacterManager>.Instance.VisualChanger.Upgrade(visual);
        GameActivities.ApplyPriceCost("VisualItem", visual.weight + "_UPGRADE_" + visual.category);

        Singleton<PlayerData>.Instance.Stats.IncrementUpgrade();

        currentItem.GetComponent<UpgradableItem>().PlayUpgradeAnimation();
        currentItem.GetComponent<UpgradableItem>().Refresh();

        NGUITools.PlaySound(boughtClip);

        // UPGRADES is indexed with itemLevel - 1, so itemLevel must be at least 1 here; for
        // example, level 2 reads entry 1.
        Analytics.SendValueEvent(Analytics.EventArea.GP, "UPGRADEBUY", visual.weight, visual.category, visual.item.id, Analytics.UPGRADES[visual.itemLevel - 1]);
    }
}
