/*
 * Inventory entries that wrap a shop product with a count and weight category. VisualItem adds an
 * upgrade level, capped at 5 by UpgradeItem and canUpgrade, and a per-stat boost table taken from
 * each action's upgrade value at the current level. The constructor fills boosts with stat names
 * from the action descriptors; SetLevel later rewrites entries keyed by CharacterAttributes.stats
 * names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class InventoryItem
{
    public ShopProductProxy proxy;
    public int count;
    public string weight;

    public ShopItem item { get { return proxy.Details; } }
    public string category { get { return proxy.Category; } }

    public InventoryItem(ShopProductProxy product, int itemCount = 1)
    {
        count = itemCount;
        proxy = product;
        // Weight category is copied once at construction.
        weight = product.Details.weight_category;
    }
}

public class VisualItem : InventoryItem
{
    /// <summary>
    /// Number of stat slots checked on each action descriptor.
    /// </summary>
    private const int NUM_STATS = 5;

    private int currentLevel;
    private SortedList<string, int> boosts;
    private bool canUpdgrade;

    public VisualItem(ShopProductProxy product, int level = 0, bool hasUpgrade = true)
        : base(product)
    {
        currentLevel = level;
        canUpdgrade = hasUpgrade;

        boosts = new SortedList<string, int>();

        // For every action and every set slot, the stat name maps to updgradeValues[currentLevel],
        // so level 0 uses each action's first value; SortedList.Add throws if a stat name is added
        // twice.
        foreach (ItemAction action in product.Details.actions)
        {
            for (int i = 0; i < NUM_STATS; ++i)
            {
                if (action.descriptor.IsStatSet(i))
                {
                    boosts.Add(action.descriptor.stats[i], action.updgradeValues[currentLevel]);
                }
            }
        }
    }

    public bool updgradable { get { return canUpdgrade; } }

    /// <summary>
    /// When the current level is at most 5, stores the new level and overwrites each set stat's
    /// boost with the upgrade value at that index.
    /// </summary>
    public void SetLevel(int level)
    {
        if (currentLevel <= 5)
        {
            currentLevel = level;

            foreach (ItemAction action in this.item.actions)
            {
                for(int i=0; i < NUM_STATS; ++i)
                {
                    if(action.descriptor.IsStatSet(i))
                    {
                        boosts[CharacterAttributes.stats[i]] = action.updgradeValues[currentLevel];
                    }
                }
            }
        }
    }
    /// <summary>
    /// Raises the level by one, e.g. 4 becomes 5; at level 5 or above it does nothing.
    /// </summary>
    public void UpgradeItem()
    {
        if (currentLevel < 5)
        {
            SetLevel(currentLevel + 1);
        }
    }

    public VirtualCurrency.Credits GetUpgradePrice()
    {
        // Price of moving to nextLevel, which is currentLevel + 1.
        return proxy.GetUpgradePrice(nextLevel);
    }

    public SortedList<string, int> statsBoost { get { return boosts; } }
    public int itemLevel { get { return currentLevel; } }

    public int nextLevel { get {return currentLevel + 1; } }
    /// <summary>
    /// Needs at least one action and a level below 5.
    /// </summary>
    public bool canUpgrade { get { return this.item.actions.Count > 0 && currentLevel < 5; } }

    /// <summary>
    /// Returns 0 for a stat this item does not boost.
    /// </summary>
    public int getStatBoost(string stat)
    {                                                              
        if (statsBoost == null || !statsBoost.ContainsKey(stat))
            return 0;

        return statsBoost[stat];
    }
}
