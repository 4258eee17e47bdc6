/*
 * Tracks an edit session over one character's visual items. BeginEdit copies the character's items
 * into an original map and a working equipped map, Equip changes the working map and the
 * character, and EndEdit clears everything. A change is pending when some slot present at the
 * start now holds a different item. BeginUpgrade opens a session with both maps empty, so Equip
 * can never find a pending change there. While a session is open, further Begin calls are ignored
 * until EndEdit.
 */
using System.Collections.Generic;

public class VisualItemChanger 
{
  private StatusBar mStatusBar;
  /// <summary>
  /// Working copy changed by Equip; it can gain slots that were not in mOriginal.
  /// </summary>
  private Dictionary<ShopItemClass, VisualItem> mEquipped;
  /// <summary>
  /// Snapshot taken at BeginEdit and left unchanged until the session ends; it is the baseline for
  /// pending changes and for the final analytics.
  /// </summary>
  private Dictionary<ShopItemClass, VisualItem> mOriginal;
  private bool mPendingChanges;
  private Character mCurrent = null;

  public VisualItemChanger() {
    mEquipped = new Dictionary<ShopItemClass, VisualItem>(5);
    mOriginal = new Dictionary<ShopItemClass, VisualItem>(5);
    mCurrent = null;
    mStatusBar = null;
    mPendingChanges = false;
  }

  public void BeginEdit(Character current, StatusBar statusBar) {
    // Returns without any change while a session is open, so the caller's character and status bar
    // are ignored until EndEdit.
    if (mCurrent != null) {
      return;
    }

    mOriginal.Clear();
    mEquipped.Clear();

    foreach (KeyValuePair<ShopItemClass, VisualItem> pair in current.visualItems) {
      mOriginal.Add(pair.Key, pair.Value);
    }
    foreach (KeyValuePair<ShopItemClass, VisualItem> pair in current.visualItems) {
      mEquipped.Add(pair.Key, pair.Value);
    }
    mStatusBar = statusBar;
    mCurrent = current;
    mPendingChanges = false;
  }

  public void BeginUpgrade(Character current, StatusBar statusBar) {
    if (mCurrent != null) {
      return;
    }

    mOriginal.Clear();
    mEquipped.Clear();

    mStatusBar = statusBar;
    mCurrent = current;
    mPendingChanges = false;
  }


  public void EndEdit() {
    mCurrent = null;
    mStatusBar = null;
    mPendingChanges = false;
    mOriginal.Clear();
    mEquipped.Clear();
  }

  public bool IsEditing {
    get { return mCurrent != null; }
  }

  public bool HasPendingChanges {
    get { return mPendingChanges; }
  }
  
  public Character character {
    get { return mCurrent; }
  }

  public VisualItem GetEquipped(ShopItemClass itemClass) {
    VisualItem item;
    if (mEquipped.TryGetValue(itemClass, out item)) {
      return item;
    }
    return null;
  }

  /// <summary>
  /// Upgrades the item and recalculates stats for every character. When the item is the one
  /// equipped in its slot, it also sends each boosted stat's bonus to the stats panel, computed the
  /// same way as in Equip.
  /// </summary>
  public void Upgrade(VisualItem visualItem) {
    visualItem.UpgradeItem();
    // Brute force is cruel, but works!
    foreach (Character character in Singleton<CharacterManager>.Instance.Characters) {
      character.UpdateStats();
    }
    if (GetEquipped(visualItem.item.itemClass) == visualItem) {
      foreach (KeyValuePair<string, int> param in visualItem.statsBoost) {
        int bonus = mCurrent.GetStat(param.Key).baseXp * (param.Value) / 100;
        mStatusBar.statsPanel.GetComponent<StatsPanel>().OnUpdateStat(param.Key, bonus);
      }
    }
  }
  
  public void Equip(ShopItemClass itemClass, VisualItem visualItem) {
    mEquipped[itemClass] = visualItem;
    mPendingChanges = false;
    // Recomputed from scratch on each call. For example, equipping A over original B sets the
    // flag, and equipping B back clears it, because every original slot is compared by reference.
    foreach (ShopItemClass key in mOriginal.Keys)
    {
      mPendingChanges = mPendingChanges || (mEquipped[key] != mOriginal[key]);
    }

    // UpdateCharacterStats runs while the slot holds the weight's default item, before the chosen
    // item is set on the character.
    VisualItem defVisualItem = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(mCurrent.Weight, itemClass);
    mCurrent.SetVisualItem(itemClass, defVisualItem, true, false);
    mStatusBar.UpdateCharacterStats();

    mCurrent.SetVisualItem(itemClass, visualItem, true, true);

    if (visualItem != null) {
      foreach (KeyValuePair<string, int> param in visualItem.statsBoost) {
        // The bonus is a percentage of the stat's baseXp with integer division: baseXp 250 and
        // boost 12 give 3000 / 100 = 30, while baseXp 8 and boost 10 give 0.
        int bonus = mCurrent.GetStat(param.Key).baseXp * (param.Value) / 100;
        mStatusBar.statsPanel.GetComponent<StatsPanel>().OnUpdateStat(param.Key, bonus);
      }
    }
  }

  /// <summary>
  /// Produces one entry per slot in mEquipped, in the dictionary's enumeration order; an empty slot
  /// gives an empty string so that positions are kept.
  /// </summary>
  public string[] AllEquipped() {
    string[] items = new string[mEquipped.Count];
    int offset = 0;
    foreach (KeyValuePair<ShopItemClass, VisualItem> pair in mEquipped) {
      if (pair.Value != null) {
        items[offset] = pair.Value.item.id;
      } else {
        items[offset] = string.Empty;
      }
      offset++;
    }
    return items;
  }

  public void ReportEquipAnalytics(ShopItemClass itemClass, VisualItem visualItem) {
    // A null item means the slot was emptied, and the event then carries the empty-tattoo name for
    // the weight and slot in place of an item id.
    if (visualItem != null) {
      Analytics.SendDesignEvent(
        Analytics.EventArea.GP,
        "BOXER_EQUIP",
        "Equip",
        mCurrent.Weight,
        ShopItemsConstants.VisualClassToCategory(itemClass),
        visualItem.item.id
      );
    } else {
      Analytics.SendDesignEvent(
        Analytics.EventArea.GP,
        "BOXER_EQUIP",
        "Equip",
        mCurrent.Weight,
        ShopItemsConstants.VisualClassToCategory(itemClass),
        ShopItemsConstants.EmptyTattooName(mCurrent.Weight, itemClass)
      );
    }
  }
  /// <summary>
  /// Sends one EquipFinal event for each original slot whose item changed, using the same id or
  /// empty-tattoo name rule as ReportEquipAnalytics. Slots added only during the session are not
  /// reported.
  /// </summary>
  public void ReportFinalAnalytics() {
    string boxerClass =  mCurrent.Weight;
    foreach (ShopItemClass itemClass in mOriginal.Keys)
    {
      if (mOriginal[itemClass] != mEquipped[itemClass])
      {
        Analytics.SendDesignEvent( Analytics.EventArea.GP,
          "BOXER_EQUIP", "EquipFinal", boxerClass,
          ShopItemsConstants.VisualClassToCategory(itemClass),
          mEquipped[itemClass] != null ?
          mEquipped[itemClass].item.id :
          ShopItemsConstants.EmptyTattooName(boxerClass, itemClass)
          );
      }
    }
  }
}
