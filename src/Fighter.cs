/*
 * Fighter is a per-battle copy of a Character. It copies name, stats and items, and holds hit
 * points plus four energy pools, each capped at its start value. InitCombatAttributes must run
 * before combat: it sets level from the stats' base XP, then fills the pools and injury values
 * from combat tables. The chosen attack and defense strategies decide which pool ConsumeAttack and
 * ConsumeDefense draw from. Fighting techniques map three keys to items, and consuming a technique
 * also empties its item slot.
 */
using System;
using BoxingRules;


using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fighter constrained to rules
/// </summary>
public class Fighter : AbstractCharacter {
  /// <summary>
  /// Consume clamps the current value at 0, and both Restore methods cap it at startValue. For
  /// example, with a start of 100 and a current of 40, RestorePerc(25) gives 65.
  /// </summary>
  public class RestorableAttribute {
    private int value;
    private int startValue;

    public RestorableAttribute() {
    }

    public void Set(int val) {
      startValue = val;
      value = val;
    }
    /// <summary>
    /// Lets the current value differ from the cap; used for super energies, which start at a
    /// configured value with a maximum of 100.
    /// </summary>
    public void Set(int val, int startVal) {
      startValue = startVal;
      value = val;
    }
    /// <summary>
    /// Integer math: with startValue 150 and percent 33, the amount restored is 150*33/100 = 49.
    /// </summary>
    public void RestorePerc(int percent) {
      value = Mathf.Min(value + startValue * percent / 100, startValue);
    }
    public void Restore(int val) {
      value = Mathf.Min(value + val, startValue);
    }

    public void Consume(int val) {
      value = Mathf.Max(value - val, 0);
    }

    public int current { get { return value; } }
    /// <summary>
    /// Both ratios divide by startValue, so they are meaningful only after Set has given a non-zero
    /// maximum.
    /// </summary>
    public float relative { get { return (float)value / (float)startValue; } }
    public int percentace { get { return value * 100 / startValue; } }
    public int max { get { return startValue; } }
  }

  /// Precomputed data to "randomize" damages
  public class DamageData {
    public int maxAttack;
    public int minAttack;
    public int maxDefense;
    public int minDefense;
    public int maxSuperAttack;
    public int maxSuperDefense;
    public int minSuperAttack;
    public int minSuperDefense;
  }

  public readonly string id;
  public readonly int index;
  public int          hpRestored;
  public int          numAttacks;
  public int          missDefProb;
  public int          numInstantAttacks;
  public int          attackInSequence;

  private RestorableAttribute _hp;
  public RestorableAttribute  att1Energy;
  public RestorableAttribute  def1Energy;
  public RestorableAttribute  att2Energy;
  public RestorableAttribute  def2Energy;
  public AttackData           attackData;
  public DefenseData          defenseData;
  public DamageData           damageInfo;

  RestorableAttribute _currentEnergy;
  List<string>        _items;
  /// List of items to restore when make KO
  List<ShopItem>      _koRestoreItems;
  /// Items used for fighting technique bonus
  Dictionary<string, ShopItem> _fightingTechniques;

  private bool        _human;

  private Strategy    _wantedAttack;
  private Strategy    _wantedDefense;
  private int         _koCount;
  private int         _injuryThreshold;
  private int         _injuryChance;

#region public_properties
  public int InjuryThreshold { get { return _injuryThreshold; } }
  public int InjuryChance { get { return _injuryChance; } }
  public int KoCount { get { return _koCount; } set { _koCount = value; } }
  public RestorableAttribute hp { get { return _hp; } }
  public Strategy attack { get { return _wantedAttack; } set { _wantedAttack = value; } }
  public Strategy defense { get { return _wantedDefense; } set { _wantedDefense = value; } }
#endregion

#region Constructors

  /// <summary>
  /// Items are copied into a new list, so using items in battle leaves the character's list
  /// untouched. The three technique keys are pre-registered so lookups on them return 0 instead of
  /// failing. Pools stay empty until InitCombatAttributes runs.
  /// </summary>
  public Fighter(Character character, string fighterId, int idx, bool human) {
    id = fighterId;
    index = idx;
    hpRestored = 0;
    numAttacks = 0;
    missDefProb = 0;
    numInstantAttacks = 0;
    attackInSequence = 0;
    _name = character.Name;
    _alias = character.Alias;
    _weight = character.Weight;
    _nation = character.Nation;
    _level = new XpBasedAttribute(character.GetTrainingLevel(), "level");
    _stats = character.CloneStats();
    _human = human;
    _wantedAttack = Strategy.None;
    _wantedDefense = Strategy.None;
    _customization = character.customization;
    _items = new List<string>(character.items);
    _koRestoreItems = null;
    _fightingTechniques = new Dictionary<string, ShopItem>(4);
    _fightingTechniques["CriticalHit"] = null;
    _fightingTechniques["KoRecovery"] = null;
    _fightingTechniques["Chance"] = null;
    _hp = new RestorableAttribute();
    _koCount = 0;
    _injuryThreshold = 0;

    att1Energy = new RestorableAttribute();
    def1Energy = new RestorableAttribute();
    att2Energy = new RestorableAttribute();
    def2Energy = new RestorableAttribute();

    attackData = new AttackData();
    defenseData = new DefenseData();

    damageInfo = new DamageData();
  }

  /// <summary>
  /// Level XP is the sum of every stat's base XP.
  /// </summary>
  private void UpdateBoxerLevel() {
    var total = 0;
    foreach (var stat in _stats.Values) {
      total += stat.baseXp;
    }
    _level.SetCurrentXp(total);
  }

  /// <summary>
  /// Level is recomputed first because the injury lookups take it as input. Hit points add the Hp
  /// and HpBonus derived values. The injury tables are looked up with keys built from Weight plus a
  /// suffix.
  /// </summary>
  public void InitCombatAttributes(CombatTables combatTable, SimParams simParams) {
    UpdateBoxerLevel();
    DerivateStat hpDerivate   = combatTable.GetDerivateStat("Hp");
    DerivateStat hpBonusd     = combatTable.GetDerivateStat("HpBonus");
    DerivateStat attEnergyd   = combatTable.GetDerivateStat("EnergyAttack");
    DerivateStat defEnergyd   = combatTable.GetDerivateStat("EnergyDefense");
    att2Energy.Set(attEnergyd.value(GetStat(attEnergyd.primary)));
    def2Energy.Set(defEnergyd.value(GetStat(defEnergyd.primary)));
    att1Energy.Set(simParams.SuperAttackStartValue, 100);
    def1Energy.Set(simParams.SuperDefenseStartValue, 100);
    _hp.Set(hpDerivate.value(GetStat(hpDerivate.primary)) +
            hpBonusd.value(GetStat(hpBonusd.primary)));

    _injuryThreshold = combatTable.GetDerivateStat(Weight + ".threshold").value(level);
    _injuryChance = combatTable.GetDerivateStat(Weight + ".chance").value(level);
    _koCount = 0;
  }

  /// Get base stat value (Do not use for rule based logic)
  public int GetStatValue(string name) {
    // "level" maps to the level attribute; any other name must exist in the stats dictionary.
    return name != "level" ? _stats[name].value : _level.value;
  }

  public override XpBasedAttribute GetStat(string name) {
    return name != "level" ? _stats[name] : _level;
  }

  public override bool HasStat(string name) {
    return name == "level" || _stats.ContainsKey(name);
  }

  /// <summary>
  /// Nulls only the first matching slot, so the positions of other items stay stable.
  /// </summary>
  public void UseItem(string item) {
    if (_items != null) {
      int index = _items.IndexOf(item);
      if (index >= 0) {
        _items[index] = null;
      }
    }
  }

  /// <summary>
  /// Returns false only for a missing list or a negative index.
  /// </summary>
  public bool UseItem(int index) {
    if (_items != null && index >= 0) {
      _items[index] = null;
			return true;
    }
		return false;
  }

  public int ItemSlot(string item) {
    if (_items != null) {
      return _items.IndexOf(item);
    }
    return -1;
  }

  public List<string> Items { get { return _items; } set { _items = value; } }

#region Fighting logic
  public void ApplyDamage(int damage) {
    _hp.Consume(damage);
  }

  public bool IsHuman {  get { return _human; } }

  public void ResetStrategy() {
    _wantedAttack = Strategy.None;
    _wantedDefense = Strategy.None;
  }

  public void BoostStat(String statName, int value) {
    _stats[statName].SetXpBoost(value);
  }

  /// <summary>
  /// Returns the first upgrade value of the item's first action, or 0 when no item is set. Unknown
  /// or null technique names are logged and also yield 0.
  /// </summary>
  public int GetFightingTecnique(string tecnique) {
    try {
      ShopItem item = _fightingTechniques[tecnique];
      if (item != null) {
        return item.actions[0].updgradeValues[0];
      }
      return 0;
    } catch (System.Collections.Generic.KeyNotFoundException) {
      DbgUtil.Error("Invalid fighting tecnique {0}", tecnique);
      return 0;
    } catch (System.ArgumentNullException) {
      DbgUtil.Error("Fighting boost with null tecnique");
      return 0;
    }
  }

  public void SetFightingTecnique(string tecnique, ShopItem item) {
    _fightingTechniques[tecnique] = item;
  }

  /// <summary>
  /// Requires an item to be set for this technique. Clears it, empties the matching item slot, and
  /// returns that slot index, or -1 when the item is not in the list.
  /// </summary>
  public int ConsumeFightingTechnique(string tecnique) {
    var item = _fightingTechniques[tecnique];
    _fightingTechniques[tecnique] = null;
    var index = _items.IndexOf(item.id);
    if (index >= 0) {
      _items[index] = null;
    }
    return index;
  }

  public int GetEnergy(Strategy st) {
    switch (st) {
      case Strategy.Attack1:  return att1Energy.current;
      case Strategy.Attack2:  return att2Energy.current;
      case Strategy.Defense1: return def1Energy.current;
      case Strategy.Defense2: return def2Energy.current;
      default:  return 0;
    }
  }

  /// <summary>
  /// Only Attack2 draws from the second pool; any other strategy, including None, draws from
  /// att1Energy.
  /// </summary>
  public void ConsumeAttack(int cost) {
    if (attack == Strategy.Attack2) {
      att2Energy.Consume(cost);
    } else {
      att1Energy.Consume(cost);
    }
  }

  /// <summary>
  /// Only Defense2 draws from the second pool; any other strategy draws from def1Energy.
  /// </summary>
  public void ConsumeDefense(int cost) {
    if (defense == Strategy.Defense2) {
      def2Energy.Consume(cost);
    } else {
      def1Energy.Consume(cost);
    }
  }


  public List<ShopItem> koRestoreItems {
    get { return _koRestoreItems; }
    set { _koRestoreItems = value; }
  }
#endregion
#endregion
}
