/// <summary>
/// Models a boxer on top of AbstractCharacter: energy, training level, career, equipped fight
/// items, visual gear, training boosts and injury state. FromJSON fills it from server data in a
/// set order: weight is read before the level chart it selects, charts are set before xp is
/// applied, and defaults for the six visual slots are written last. Visual items feed stat
/// modifiers through UpdateStats or UpdateStatsWithVisual, and MergeVisual writes the chosen
/// visuals back into the customization code. Training tasks and boosts are held in collections that
/// callers add to and consume, and an injury is a severity string plus start and end times that
/// Heal clears.
/// </summary>
public class Character : AbstractCharacter
{
    public string id;

    public System.DateTime created;

    /// <summary>
    /// Boosts are keyed by training id, one per id. The ShopItem overload of AddTrainingBoost
    /// merges into an existing entry instead of adding a second one.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, TrainingBoost> _trainingBoost;

    /// <summary>
    /// One entry per visual slot. Lookups can store null here, so readers such as UpdateStats and
    /// MergeVisual check each entry before use.
    /// </summary>
    private System.Collections.Generic.Dictionary<ShopItemClass, VisualItem> _visualItems;

    private System.Collections.Generic.List<string> _items;

    private RestorableAttribute _energy;

    protected XpBasedAttribute _trainingLevel;

    private CharacterCareer _career;

    /// <summary>
    /// Number of fight item slots. It starts at 1, returns to 1 on a tournament reset, and is
    /// capped at 4 by ItemSlots and EarnBelt.
    /// </summary>
    private int _itemSlotCapacity;

    private bool _onSale;

    private System.Collections.Generic.List<TrainingTask> _trainings;

    /// <summary>
    /// Injury severity. Null means not injured, which is what Injured and UpdateInjured test.
    /// </summary>
    private string _injury;

    /// <summary>
    /// System.DateTime.MinValue here means no recovery time is set. Heal writes that value, and
    /// ReduceInjuryTime tests for it.
    /// </summary>
    private System.DateTime _injuryRecovery;

    private System.DateTime _injuryStart;

    /// <summary>
    /// Customization stays null until FromJSON reads genCode, so MergeVisual cannot run before
    /// that. The item list starts with room for one entry, matching the starting slot capacity of
    /// 1. The training level takes the "training_level" chart from the same XpTable.
    /// </summary>
    public Character(XpTable xpTable, int maxEnergy, int restoreRate)
        : base(xpTable)
    {
        this._customization = null;
        this._career = new CharacterCareer();
        this._trainingBoost = new System.Collections.Generic.Dictionary<string, TrainingBoost>(8);
        this._items = new System.Collections.Generic.List<string>(1);
        this._itemSlotCapacity = 1;
        this._visualItems = new System.Collections.Generic.Dictionary<ShopItemClass, VisualItem>(8);
        this._energy = new RestorableAttribute("energy", maxEnergy, restoreRate);
        this._trainings = new System.Collections.Generic.List<TrainingTask>();
        this._trainingLevel = new XpBasedAttribute("training_level", xpTable.GetChart("training_level"));
        this._onSale = false;
    }

    /// <summary>
    /// Fight items are appended to the existing list and boosts are added with Dictionary.Add.
    /// Calling this twice on one instance therefore duplicates items, and the second boost insert
    /// throws.
    /// </summary>
    public void FromJSON(BC_Json.JsonObject characterData, XpTable xpTable)
    {
        this._name = characterData.ParseString("name");
        this._alias = characterData.ParseString("alias");
        this._weight = characterData.ParseString("weight");
        this._nation = characterData.ParseString("nation");
        this._level.SetXpTable(xpTable.GetChart(this._weight));
        this._gym = characterData.ParseString("user");
        this._gymName = characterData.ParseString("user_name");
        this._customization = characterData.ParseString("genCode");
        this.created = characterData.ParseTime("created");
        // Any exception while reading max_items_slot falls back to the single starting slot.
        try
        {
            this._itemSlotCapacity = characterData.ParseInt("max_items_slot");
        }
        catch (System.Exception)
        {
            this._itemSlotCapacity = 1;
        }
        this._onSale = characterData.ParseBool("on_sale", false);
        this._energy.FromJSON(characterData);
        this._level.SetCurrentXp(characterData.ParseInt("level.xp"));
        this._trainingLevel.SetCurrentXp((characterData.ParseInt("training.xp")));
        // stats.name and stats.xp are parallel lists: the xp at index i belongs to the name at
        // index i. Names the character has no stat for are skipped.
        System.Collections.Generic.IList<object> nameList = characterData.GetList("stats.name");
        System.Collections.Generic.IList<object> xpList = characterData.GetList("stats.xp");
        for (int i = 0; i < nameList.Count; i++)
        {
            int xp = System.Convert.ToInt32(xpList[i]);
            string statName = System.Convert.ToString(nameList[i]);
            if (this.HasStat(statName))
            {
                XpBasedAttribute stat = this.GetStat(statName);
                stat.SetCurrentXp(xp);
            }
        }
        this.career.ParseFromJSON(characterData["career"]);
        if (characterData.ContainsKey("fight_items"))
        {
            foreach (object itemId in characterData.GetList("fight_items"))
            {
                this.EquipItem(itemId as string);
            }
        }
        if (characterData.ContainsKey("training_boosts"))
        {
            BC_Json.JsonObject boosts = characterData.GetObject("training_boosts");
            if (boosts != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> keyValuePair in boosts)
                {
                    // Each key of training_boosts is a training id, and its value is parsed into a
                    // ready boost.
                    TrainingBoost boost = new TrainingBoost();
                    boost.ParseFromJSON(keyValuePair.Value);
                    this.AddTrainingBoost(keyValuePair.Key, boost);
                }
            }
        }
        // Without an injury object, the injury fields keep the values they already had.
        BC_Json.JsonObject @object = characterData.GetObject("injury");
        if (@object != null)
        {
            this._injury = @object.ParseString("severity");
            this._injuryStart = @object.ParseTime("start");
            this._injuryRecovery = @object.ParseTime("end");
        }
        // Runs last and overwrites all six visual slots with defaults for the weight read above.
        this.SetDefaultVisuals();
    }

    public void AddTraining(TrainingTask task)
    {
        this._trainings.Add(task);
    }

    public void RemoveTraining(TrainingTask task)
    {
        this._trainings.Remove(task);
    }

    /// <summary>
    /// True while any task is held, whether completed or not. IsTraining is true only while some
    /// task is still incomplete. Example: a single completed task still in the list gives true here
    /// and false from IsTraining.
    /// </summary>
    public override bool HasRunningTraining()
    {
        return this._trainings.Count > 0;
    }

    public override bool IsTraining()
    {
        foreach (TrainingTask trainingTask in this._trainings)
        {
            if (!trainingTask.Completed)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the live list, so a caller's changes affect HasRunningTraining and IsTraining.
    /// </summary>
    public System.Collections.Generic.List<TrainingTask> RunningTasks()
    {
        return this._trainings;
    }

    public CharacterCareer career
    {
        get
        {
            return this._career;
        }
        set
        {
            this._career = value;
        }
    }

    public bool isOnSale
    {
        get
        {
            return this._onSale;
        }
        set
        {
            this._onSale = value;
        }
    }

    /// <summary>
    /// Adds without checking ItemSlots or duplicates. The same id can appear twice, and
    /// RemoveItem(string) removes only the first match.
    /// </summary>
    public void EquipItem(string itemId)
    {
        this._items.Add(itemId);
    }

    public void RemoveItem(string itemId)
    {
        this._items.Remove(itemId);
    }

    /// <summary>
    /// RemoveAt throws ArgumentOutOfRangeException for an index outside the list.
    /// </summary>
    public void RemoveItem(int index)
    {
        this._items.RemoveAt(index);
    }

    /// <summary>
    /// Returns the live list, which EquipItem and both RemoveItem overloads change.
    /// </summary>
    public System.Collections.Generic.List<string> items
    {
        get
        {
            return this._items;
        }
    }

    /// <summary>
    /// The setter clamps at 4, so 6 is stored as 4. Values below 1 are stored as given.
    /// </summary>
    public int ItemSlots
    {
        get
        {
            return this._itemSlotCapacity;
        }
        set
        {
            if (value > 4)
            {
                this._itemSlotCapacity = 4;
            }
            else
            {
                this._itemSlotCapacity = value;
            }
        }
    }

    /// <summary>
    /// For each of this character's stats, takes the base xp of the other character's stat with the
    /// same name, then rebuilds the training level from the new totals.
    /// </summary>
    public void CopyStatsXp(AbstractCharacter other)
    {
        foreach (XpBasedAttribute xpBasedAttribute in this._stats.Values)
        {
            XpBasedAttribute stat = other.GetStat(xpBasedAttribute.name);
            xpBasedAttribute.SetCurrentXp(stat.baseXp);
        }
        this.ComputeTrainingLevel();
    }

    /// <summary>
    /// Training level xp is the sum of every stat's base xp. Example: base xp of 100, 250 and 50
    /// gives 400.
    /// </summary>
    public void ComputeTrainingLevel()
    {
        int totalXp = 0;
        foreach (XpBasedAttribute xpBasedAttribute in this._stats.Values)
        {
            totalXp += xpBasedAttribute.baseXp;
        }
        this._trainingLevel.SetCurrentXp(totalXp);
    }

    public System.Collections.Generic.Dictionary<string, XpBasedAttribute> GetStats()
    {
        return this._stats;
    }

    public System.Collections.Generic.Dictionary<ShopItemClass, VisualItem> visualItems
    {
        get
        {
            return this._visualItems;
        }
    }

    /// <summary>
    /// The item replaces whatever was in its slot. updateStats rebuilds every modifier from all
    /// visual slots, and mergeCode rewrites the customization code from them.
    /// </summary>
    public void SetVisualItem(ShopItemClass itemClass, VisualItem visualItem, bool updateStats, bool mergeCode = false)
    {
        this._visualItems[itemClass] = visualItem;
        if (updateStats)
        {
            this.UpdateStats();
        }
        if (mergeCode)
        {
            this.MergeVisual();
        }
    }

    /// <summary>
    /// Discards any chosen visuals and fills all six slots with the catalog default for _weight.
    /// </summary>
    public void SetDefaultVisuals()
    {
        this._visualItems[ShopItemClass.VisualGloves] = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this._weight, ShopItemClass.VisualGloves);
        this._visualItems[ShopItemClass.VisualShorts] = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this._weight, ShopItemClass.VisualShorts);
        this._visualItems[ShopItemClass.VisualShoes] = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this._weight, ShopItemClass.VisualShoes);
        this._visualItems[ShopItemClass.VisualTattooArm] = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this._weight, ShopItemClass.VisualTattooArm);
        this._visualItems[ShopItemClass.VisualTattooChest] = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this._weight, ShopItemClass.VisualTattooChest);
        this._visualItems[ShopItemClass.VisualTattooBack] = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this._weight, ShopItemClass.VisualTattooBack);
    }

    /// <summary>
    /// Looks up each configured id in the inventory. A null result for gloves, shoes or shorts is
    /// then replaced by the default, while tattoos may stay null.
    /// </summary>
    public void SetVisual(VisualConfiguration conf, Inventory inventory)
    {
        this._visualItems[ShopItemClass.VisualGloves] = inventory.GetVisualItemById(conf.gloves);
        this._visualItems[ShopItemClass.VisualShoes] = inventory.GetVisualItemById(conf.boots);
        this._visualItems[ShopItemClass.VisualShorts] = inventory.GetVisualItemById(conf.pants);
        this._visualItems[ShopItemClass.VisualTattooArm] = inventory.GetVisualItemById(conf.tattooArm);
        this._visualItems[ShopItemClass.VisualTattooChest] = inventory.GetVisualItemById(conf.tattooChest);
        this._visualItems[ShopItemClass.VisualTattooBack] = inventory.GetVisualItemById(conf.tattooBack);
        this.FixMissingVisual();
    }

    /// <summary>
    /// levels gives the upgrade level for each item in the order pants, gloves, boots, arm tattoo,
    /// chest tattoo, back tattoo, so it needs at least six entries. Modifiers are reset once before
    /// all six items add to them, and levels are recalculated once at the end.
    /// </summary>
    public void UpdateStatsWithVisual(VisualConfiguration conf, int[] levels)
    {
        ShopCatalog shopDB = Singleton<GameDatabase>.Instance.ShopDB;
        foreach (XpBasedAttribute xpBasedAttribute in this._stats.Values)
        {
            xpBasedAttribute.ResetModifier(true);
        }
        this.UpdateStats(shopDB.GetItemById(conf.pants), levels[0]);
        this.UpdateStats(shopDB.GetItemById(conf.gloves), levels[1]);
        this.UpdateStats(shopDB.GetItemById(conf.boots), levels[2]);
        this.UpdateStats(shopDB.GetItemById(conf.tattooArm), levels[3]);
        this.UpdateStats(shopDB.GetItemById(conf.tattooChest), levels[4]);
        this.UpdateStats(shopDB.GetItemById(conf.tattooBack), levels[5]);
        foreach (XpBasedAttribute xpBasedAttribute2 in this._stats.Values)
        {
            xpBasedAttribute2.RecalculateLevel();
        }
    }

    /// <summary>
    /// For each stat index i, sums the value at the given upgrade level from every action of the
    /// item whose descriptor has stat i set, then adds that sum to the stat's modifier. Example:
    /// two actions both flagged for stat 0, with level values 3 and 2, add 5 to stat 0. A null item
    /// adds nothing.
    /// </summary>
    private void UpdateStats(ShopItem item, int level)
    {
        if (item != null)
        {
            for (int i = 0; i < CharacterAttributes.numStats; i++)
            {
                int modifierSum = 0;
                foreach (ItemAction itemAction in item.actions)
                {
                    if (itemAction.descriptor.IsStatSet(i))
                    {
                        modifierSum += itemAction.updgradeValues[level];
                    }
                }
                this._stats[CharacterAttributes.stats[i]].modifier += modifierSum;
            }
        }
    }

    /// <summary>
    /// Only gloves, shoes and shorts are refilled with defaults; null tattoo slots are left as they
    /// are.
    /// </summary>
    private void FixMissingVisual()
    {
        ShopCatalog shopDB = Singleton<GameDatabase>.Instance.ShopDB;
        if (this._visualItems[ShopItemClass.VisualShoes] == null)
        {
            this._visualItems[ShopItemClass.VisualShoes] = shopDB.GetDefaultItem(this._weight, ShopItemClass.VisualShoes);
        }
        if (this._visualItems[ShopItemClass.VisualGloves] == null)
        {
            this._visualItems[ShopItemClass.VisualGloves] = shopDB.GetDefaultItem(this._weight, ShopItemClass.VisualGloves);
        }
        if (this._visualItems[ShopItemClass.VisualShorts] == null)
        {
            this._visualItems[ShopItemClass.VisualShorts] = shopDB.GetDefaultItem(this._weight, ShopItemClass.VisualShorts);
        }
    }

    /// <summary>
    /// Builds a visual configuration from the current slots. A missing shoe, shorts or glove slot
    /// takes the default item id, and a missing tattoo becomes null.
    /// </summary>
    public void MergeVisual()
    {
        VisualConfiguration visualConfiguration;
        if (this._visualItems[ShopItemClass.VisualShoes] != null)
        {
            visualConfiguration.boots = this._visualItems[ShopItemClass.VisualShoes].item.id;
        }
        else
        {
            visualConfiguration.boots = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this.Weight, ShopItemClass.VisualShoes).item.id;
        }
        if (this._visualItems[ShopItemClass.VisualShorts] != null)
        {
            visualConfiguration.pants = this._visualItems[ShopItemClass.VisualShorts].item.id;
        }
        else
        {
            visualConfiguration.pants = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this.Weight, ShopItemClass.VisualShorts).item.id;
        }
        if (this._visualItems[ShopItemClass.VisualGloves] != null)
        {
            visualConfiguration.gloves = this._visualItems[ShopItemClass.VisualGloves].item.id;
        }
        else
        {
            visualConfiguration.gloves = Singleton<GameDatabase>.Instance.ShopDB.GetDefaultItem(this.Weight, ShopItemClass.VisualGloves).item.id;
        }
        if (this._visualItems[ShopItemClass.VisualTattooArm] != null)
        {
            visualConfiguration.tattooArm = this._visualItems[ShopItemClass.VisualTattooArm].item.id;
        }
        else
        {
            visualConfiguration.tattooArm = null;
        }
        if (this._visualItems[ShopItemClass.VisualTattooChest] != null)
        {
            visualConfiguration.tattooChest = this._visualItems[ShopItemClass.VisualTattooChest].item.id;
        }
        else
        {
            visualConfiguration.tattooChest = null;
        }
        if (this._visualItems[ShopItemClass.VisualTattooBack] != null)
        {
            visualConfiguration.tattooBack = this._visualItems[ShopItemClass.VisualTattooBack].item.id;
        }
        else
        {
            visualConfiguration.tattooBack = null;
        }
        // Keeps the first 28 characters of the customization code and appends the encoded visuals,
        // so customization must already hold at least 28 characters or Substring throws.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(2048);
        stringBuilder.Append(this.customization.Substring(0, 28));
        CustomConfigurationCode.EncodeVisualConfiguration(stringBuilder, visualConfiguration);
        this.customization = stringBuilder.ToString();
    }

    public RestorableAttribute energy
    {
        get
        {
            return this._energy;
        }
    }

    public XpBasedAttribute GetTrainingLevel()
    {
        return this._trainingLevel;
    }

    /// <summary>
    /// Sums GetRealValue over every stat except the one keyed "level", as a float. trainingLevel
    /// instead reads the xp-based attribute.
    /// </summary>
    public float GetActualTrainingLevel()
    {
        float total = 0f;
        foreach (System.Collections.Generic.KeyValuePair<string, XpBasedAttribute> keyValuePair in this._stats)
        {
            if (keyValuePair.Key != "level")
            {
                total += keyValuePair.Value.GetRealValue();
            }
        }
        return total;
    }

    public int trainingLevel
    {
        get
        {
            return this._trainingLevel.value;
        }
    }

    /// <summary>
    /// Training is locked once the training level leads the character level by at least the
    /// configured delta. Example: training level 12, level 10 and a delta of 2 give 2 &gt;= 2, so
    /// it is locked.
    /// </summary>
    public override bool HasTrainingLocked()
    {
        int levelDelta = this._trainingLevel.value - this._level.value;
        return levelDelta >= Singleton<GameDatabase>.Instance.Configuration.trainingLockLevelDelta;
    }

    public void RestoreEnergy(int percent)
    {
        this._energy.Restore(percent);
    }

    /// <summary>
    /// A negative amount, or one above current energy, logs an error and returns false. Zero passes
    /// that check but also returns false, without spending or logging. Example: with energy 10, a
    /// value of 10 spends all of it and returns true.
    /// </summary>
    public bool UseEnergy(int value)
    {
        if (value < 0 || value > this._energy.value)
        {
            DbgUtil.Error("Not enought energy. Current {0} Required {1}", new object[] { this._energy.value, value });
            return false;
        }
        if (value > 0)
        {
            this._energy.Use(value);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds modifiers from scratch. It resets them, adds each non-null visual item's statsBoost
    /// by stat name, then recalculates levels. Every statsBoost key must be a key of _stats, or the
    /// dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void UpdateStats()
    {
        foreach (XpBasedAttribute xpBasedAttribute in this._stats.Values)
        {
            xpBasedAttribute.ResetModifier(true);
        }
        foreach (VisualItem visualItem in this._visualItems.Values)
        {
            if (visualItem != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, int> keyValuePair in visualItem.statsBoost)
                {
                    this._stats[keyValuePair.Key].modifier += keyValuePair.Value;
                }
            }
        }
        foreach (XpBasedAttribute xpBasedAttribute2 in this._stats.Values)
        {
            xpBasedAttribute2.RecalculateLevel();
        }
    }

    /// <summary>
    /// Example: capacity 3 and a belt with inc_slot 2 give 5, which is cut to 4. The slots event is
    /// raised whenever inc_slot is positive, even if capacity was already 4.
    /// </summary>
    public void EarnBelt(ChallengeBelt belt)
    {
        this.career.belts.UnlockBelt(belt.id);
        if (belt.inc_slot > 0)
        {
            this._itemSlotCapacity += belt.inc_slot;
            if (this._itemSlotCapacity > 4)
            {
                this._itemSlotCapacity = 4;
            }
            GameManager.Instance.Events.AddCharacterEvent(GameEvents.BoxerEvent.SLOTS_INCREASED, this);
        }
    }

    /// <summary>
    /// Creates the boost for this training id on first use; later calls merge the item into that
    /// same boost.
    /// </summary>
    public void AddTrainingBoost(string trainingId, ShopItem item)
    {
        TrainingBoost trainingBoost = null;
        if (!this._trainingBoost.TryGetValue(trainingId, out trainingBoost))
        {
            trainingBoost = new TrainingBoost(trainingId);
            this._trainingBoost.Add(trainingId, trainingBoost);
        }
        trainingBoost.MergeBoosts(item);
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the id already has a boost, unlike the ShopItem
    /// overload, which merges.
    /// </summary>
    public void AddTrainingBoost(string trainingId, TrainingBoost boost)
    {
        this._trainingBoost.Add(trainingId, boost);
    }

    /// <summary>
    /// Returns null when no boost is stored for the id.
    /// </summary>
    public TrainingBoost GetTrainingBoost(string subActivity)
    {
        TrainingBoost result = null;
        if (this._trainingBoost.TryGetValue(subActivity, out result))
        {
            return result;
        }
        return null;
    }

    public void ConsumeTrainingBoost(string trainingId)
    {
        if (this._trainingBoost.ContainsKey(trainingId))
        {
            this._trainingBoost.Remove(trainingId);
        }
    }

    /// <summary>
    /// Sets slot capacity back to 1, clears the belts and zeroes tournamentWins. The other career
    /// totals are kept.
    /// </summary>
    public void ResetTournamentStats()
    {
        this._itemSlotCapacity = 1;
        this.career.belts.Reset();
        this.career.stats.tournamentWins = 0;
    }

    /// <summary>
    /// Heals once the recovery time is at or before now; for example, recovery at 10:00 with now at
    /// 10:00 heals.
    /// </summary>
    public void UpdateInjured(System.DateTime now)
    {
        if (this._injury != null && this._injuryRecovery <= now)
        {
            this.Heal();
        }
    }

    public bool Injured
    {
        get
        {
            return this._injury != null;
        }
    }

    public System.DateTime InjuryRecovery
    {
        get
        {
            return this._injuryRecovery;
        }
    }

    public System.DateTime InjuryStart
    {
        get
        {
            return this._injuryStart;
        }
    }

    /// <summary>
    /// Moves both start and recovery earlier by duration seconds, keeping the injury's length.
    /// Example: 600 moves a 12:00 recovery to 11:50. Nothing moves when no recovery time is set.
    /// Healing still waits for the next UpdateInjured call.
    /// </summary>
    public void ReduceInjuryTime(int duration)
    {
        if (this._injuryRecovery != System.DateTime.MinValue)
        {
            this._injuryRecovery = this._injuryRecovery.AddSeconds((double)(-(double)duration));
            this._injuryStart = this._injuryStart.AddSeconds((double)(-(double)duration));
        }
    }

    public string InjurySeverity
    {
        get
        {
            return this._injury;
        }
    }

    /// <summary>
    /// The local notification is keyed by "INJ_" plus id, the same key Heal cancels, so id must
    /// stay the same between the two calls.
    /// </summary>
    public void SetInjury(string injury, System.DateTime recovery, System.DateTime start)
    {
        this._injury = injury;
        this._injuryRecovery = recovery;
        this._injuryStart = start;
        AppNotifications.ScheduleLocal("INJ_" + this.id, TextManager.GetText("TXT_local_notif_title"), TextManager.GetText("TXT_push_recovered"), this._injuryRecovery);
    }

    /// <summary>
    /// Clearing the severity makes Injured false, and resetting both times to MinValue makes
    /// ReduceInjuryTime a no-op.
    /// </summary>
    public void Heal()
    {
        this._injury = null;
        this._injuryRecovery = System.DateTime.MinValue;
        this._injuryStart = System.DateTime.MinValue;
        AppNotifications.CancelLocal("INJ_" + this.id);
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHARACTER_HEALED, new object[0]);
    }
}
