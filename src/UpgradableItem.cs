/*
 * Upgrade panel for an owned item. It shows the level bar, the icon and the current stat values
 * and, when the item can be upgraded, the next level's values beside them with the upgrade price;
 * otherwise it shows a full-upgrade marker. Start finds the child objects by name, wires the
 * upgrade button to send OnUpdgradeItem upward, and draws once. A RefreshData call made before
 * Start only stores the item, which Start then draws.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradableItem : MonoBehaviour {
    public VisualItem visual;

    private GameObject btnUpgrade;
    private GameObject fullUpgrade;
    private GameObject levelBar;
    private GameObject currentStats;
    private GameObject upgradedStats;
    private GameObject price;

    private bool started;

    public int maxIconHeight = 340;

	void Awake() {
	    // Cleared in Awake so that a RefreshData call arriving before Start only stores the data.
	    started = false;
	}
	
	void Start () {
	     started = true;

        // Each named child must exist, or FindChild returns null and reading gameObject throws.
        btnUpgrade = transform.FindChild("ibtn_upgrade").gameObject;
        fullUpgrade = transform.FindChild("fullUpgrade").gameObject;
        levelBar = transform.FindChild("levelBar").gameObject;
        currentStats = transform.FindChild("currentStats").gameObject;
        upgradedStats = transform.FindChild("upgradedStats").gameObject;
        price = transform.FindChild("price").gameObject;

        UIEventListener.Get(btnUpgrade).onClick = delegate(GameObject go) {
            // The handler receives this panel's GameObject, not the visual data.
            SendMessageUpwards("OnUpdgradeItem", gameObject);
        };

        Refresh();
	}

    public void RefreshData(VisualItem v) {

        visual = v;

        if (started) {
            Refresh();
        }
    }

    public void Refresh() {

        if (visual == null)
            return;

        levelBar.GetComponent<ConsumableBar>().FillActiveBars(visual.itemLevel);
        FillUpgradableActions(visual.item.actions);

        UpdateIcon();

        // canUpgrade decides both the stat layout and whether the price or the full-upgrade marker
        // shows.
        if (visual.canUpgrade) {
            fullUpgrade.SetActive(false);
            btnUpgrade.SetActive(true);
            price.SetActive(true);
            UITools.FillSinglePrice(price, visual.GetUpgradePrice());
        }
        else {
            fullUpgrade.SetActive(true);
            btnUpgrade.SetActive(false);
            price.SetActive(false);
        }
    }



    public void PlayUpgradeAnimation() {
        var flashT = transform.FindChild("flash");
        flashT.gameObject.SetActive(true);
        var tw = flashT.GetComponent<UITweener>();
        tw.Play(true);
        tw.onFinished = OnFlashFinished;
        tw.Reset();
    }

    private void UpdateIcon() {

        // Uses the same height cap as ShopDressableItem: a scale of 170 by 680 with maxIconHeight
        // 340 becomes 85 by 340.
        var t = transform.FindChild("img_icon");
        UITools.ChangeSprite(t, visual.proxy.Details.icon, fixToParentHeight: true, setNativeSize: true);

        var localScale = t.localScale;
        if (localScale.y > maxIconHeight) {
            float ratio = localScale.x / localScale.y;
            localScale.y = maxIconHeight;
            localScale.x = ratio * maxIconHeight;
            t.localScale = localScale;
        }
    }

    /// <summary>
    /// Fills one stat box for each stat set in each action, going through the actions in order and
    /// then through the stats by index, so one action setting stats 1 and 3 uses boxes 0 and 1. The
    /// hiding loops expect two boxes per panel.
    /// </summary>
    protected void FillUpgradableActions(List<ItemAction> itemActions) {
        int boxIdx = 0;
        if (visual.canUpgrade) {
            // boxIdx is still 0 here, so this always addresses img_arrow0.
            UITools.SetActive(this.transform, "img_arrow" + (boxIdx).ToString(), true);
            int prevLevel = visual.itemLevel;
            int nextLevel = visual.nextLevel;

            upgradedStats.SetActive(true);
            for (int i = 0; i < itemActions.Count; ++i) {
                ItemAction action = itemActions[i];
                for (int j = 0; j < CharacterAttributes.numStats; ++j) {
                    if (action.descriptor.IsStatSet(j)) {
                        var current = currentStats.transform.GetChild(boxIdx);
                        // Upgraded boxes are filled in the same order as current ones.
                        var upgraded = upgradedStats.transform.GetChild(boxIdx);

                        current.gameObject.SetActive(true);
                        upgraded.gameObject.SetActive(true);

                        current.GetComponent<StatModifierIcon>().percentage = true;
                        // Current boxes show the value at itemLevel and upgraded boxes the value
                        // at nextLevel, both as percentages.
                        current.GetComponent<StatModifierIcon>().SetData(CharacterAttributes.stats[j], action.updgradeValues[prevLevel]);

                        upgraded.GetComponent<StatModifierIcon>().percentage = true;
                        upgraded.GetComponent<StatModifierIcon>().SetData(CharacterAttributes.stats[j], action.updgradeValues[nextLevel]);

                        boxIdx++;
                    }
                }
            }
            // Hides the boxes left over; with a single stat set, only box 1 is hidden.
            for (; boxIdx < 2; ++boxIdx) {
                currentStats.transform.GetChild(boxIdx).gameObject.SetActive(false);
                upgradedStats.transform.GetChild(boxIdx).gameObject.SetActive(false);
            }
        }
        else {
            // With no upgrade possible, only the current values at itemLevel are shown and the
            // arrow is hidden.
            UITools.SetActive(this.transform, "img_arrow" + (boxIdx).ToString(), false);
            for (int i = 0; i < itemActions.Count; ++i) {
                ItemAction action = itemActions[i];
                for (int j = 0; j < CharacterAttributes.numStats; ++j) {
                    if (action.descriptor.IsStatSet(j)) {
                        var g = currentStats.transform.GetChild(boxIdx);

                        var current = g.GetComponent<StatModifierIcon>();
                        current.percentage = true;
                        current.SetData(CharacterAttributes.stats[j], action.updgradeValues[visual.itemLevel]);
                        boxIdx++;
                    }
                }
            }
            for (; boxIdx < 2; ++boxIdx)
                currentStats.transform.GetChild(boxIdx).gameObject.SetActive(false);

            // Here the upgraded panel is hidden as a whole instead of box by box.
            upgradedStats.SetActive(false);
        }
    }

    private void OnFlashFinished(UITweener tw) {
        tw.gameObject.SetActive(false);
    }
}
