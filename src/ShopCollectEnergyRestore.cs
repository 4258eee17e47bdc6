/*
 * A shop row for restore items: after the base refresh it shows the first action's level-0 upgrade
 * value as a percentage and uses a fixed restore description.
 */
using UnityEngine;

public class ShopCollectEnergyRestore : ShopBaseItem {
    public GameObject energy;

    public override void Refresh()
    {
        base.Refresh();
        FillEnergyRestore(energy, item);
    }

    public void FillEnergyRestore(GameObject energy, ShopItem shopItem)
    {
        // The item must have at least one action.
        ItemAction action = shopItem.actions[0];
        UITools.SetLabelIncrementPercent(energy, action.updgradeValues[0]);
    }

    public override void FillDescription(ShopItem shopItem)
    {
        UITools.SetLocalizedText(txtDesc, "TXT_restore_ko_desc", 0);
    }
}
