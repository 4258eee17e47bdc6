using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// List of Challenges available since last login
/// </summary>
public class ChallengeContainer {
  public ChallengeCategory      category;
  public List<ChallengeDescription> descriptors;

  public ChallengeContainer() {
    category = null;
    descriptors = null;
  }
  public ChallengeContainer(ChallengeCategory cat) {
    category = cat;
    descriptors = new List<ChallengeDescription>(5);
  }

  public void Init(ChallengeCategory cat, List<ChallengeDescription> challenges) {
    descriptors = ListUtils.FindAll<ChallengeDescription>(challenges,
                                                          obj => obj.category == cat.id);
    category = cat;
  }

  public int FindChallengeIndex(string challengeId) {
    return descriptors.FindIndex(obj => obj.id == challengeId);
  }

  public string id { get { return category.id; } }
  public string weightCategory { get { return category.weigthCategory; } }
  public bool isFriendCategory {
    get { return category.type == ChallengeCategory.Type.FRIENDS; }
  }
  public bool IsMix { get { return category.type == ChallengeCategory.Type.MIX; } }
}

/// <summary>
/// Information of a belt for a challenge category
/// </summary>
public class ChallengeBelt : BaseItemWithIcon {
  public int        inc_slot;
  public int[]      numVictories;

  public override void FromCSV(CSVImporter importer) {
    numVictories = new int[3];
    base.FromCSV(importer);
    inc_slot = importer.GetInt(3, 0);
    numVictories[0] = importer.GetInt(4, 0);
    numVictories[1] = importer.GetInt(5, 0);
    numVictories[2] = importer.GetInt(6, 0);
  }

  /// <summary>
  /// The belt CSV columns 4 to 6 hold victory targets for light, middle and heavy. Unknown
  /// categories need 0.
  /// </summary>
  public int GetVictories(string cat) {
    switch (cat) {
      case "LIGHT":   return numVictories[0];
      case "MIDDLE":  return numVictories[1];
      case "HEAVY":   return numVictories[2];
      default: return 0;
    }
  }

  public float GetProgress(string cat, int victories) {
    // A target of 0 gives infinity or NaN here.
    return (float)victories / (float)GetVictories(cat);
  }
}

/// <summary>
/// Prize for a challenge
/// </summary>
public class ChallengePrize : JsonParsable {
  public int        coins;
  public int        gems;

  public void ParseFromJSON(object data) {
    var jsonData = data as BC_Json.JsonObject;
    if (jsonData != null) {
      coins = jsonData.ParseInt("coins", 0);
      gems = jsonData.ParseInt("gems", 0);
    }
  }
}

public class ChallengeData {

  public string     id;                 //!< Unique identifier, should be the key to TextManager
  public string     category;           //!< Category Identifier
  public int        num_matches;        //!< Number of battles
  public int        limit_level;        //!< Minimum level (doing or opening)
  public int        stars;              //!< Needed stars to play
  public int        baseRecoveryTime;   //!< Base unlock time
  public int        baseEnergyCost;     //!< Base energy cost
  public VirtualCurrency.Credits      baseCost; //!< Currency with which it can be opened/played
  public VirtualCurrency.Credits      baseQuick; //!< Currency with which it can be opened/played
  public VirtualCurrency.Credits      baseChangeMatchCost; //!< Currrency for changing opponent after first failure
  public ChallengePrize[]  basePrizes;      //!< First win, prize
  public int        quickSkipAds;       //!< Number of ads to see to instantly finish.
}

/// <summary>
/// Metadata for a challenge
/// </summary>
public class ChallengeDescription : ChallengeData {
  public int        realEnergy;
  public VirtualCurrency.Credits realCost;
  public VirtualCurrency.Credits realQuick;
  public VirtualCurrency.Credits realQuickChangeMatch;
  public ChallengePrize[]   realPrizes;

  /// Get's the cost for playing based on prize reductions, or multipliers
  /// \param modifiers List of modifiers to consider
  public void ApplyModifiers(int energyCap, params ChallengeMod[] modifiers) {
    if (realPrizes == null) {
      // This throws if basePrizes is null, a case ParseFromJSON allows.
      realPrizes = new ChallengePrize[basePrizes.Length];
      for (int i = 0; i < basePrizes.Length; ++i) {
        realPrizes[i] = new ChallengePrize();
      }
    }
    realQuickChangeMatch = baseChangeMatchCost;

    for (int i = 0; i < basePrizes.Length; ++i) {
      realPrizes[i].coins = basePrizes[i].coins;
      realPrizes[i].gems  = basePrizes[i].gems;
    }
    realCost = baseCost;
    realQuick = baseQuick;
    float eFactor = 1f;
    foreach (var mod in modifiers) {
      eFactor *= mod.energy;
      realQuickChangeMatch.gems += mod.changeMatchCost;
      realQuick.gems += mod.quickGems;
    }
    // Energy multipliers combine by product, for example 10 * 0.5 * 1.2 floors to 6, then the
    // result is capped at energyCap.
    realEnergy = Mathf.Min(Mathf.FloorToInt(baseEnergyCost * eFactor), energyCap);
    for (int i = 0; i < realPrizes.Length; ++i) {
      float cFactor = 1f;
      float gFactor = 1f;
      foreach (var mod in modifiers) {
        cFactor *= mod.prizesCoins[i];
        gFactor *= mod.prizesGems[i];
      }
      realPrizes[i].coins = Mathf.FloorToInt(basePrizes[i].coins * cFactor);
      realPrizes[i].gems  = Mathf.FloorToInt(basePrizes[i].gems * gFactor);
      // Coin prizes above 100 round to the nearest hundred: 249 becomes 200, and 250 becomes 300.
      if (realPrizes[i].coins > 100) {
        realPrizes[i].coins += 50;
        realPrizes[i].coins -= realPrizes[i].coins % 100;
      }
    }
  }

  public void ParseFromJSON(BC_Json.JsonObject jsonData) {
    id               = jsonData.ParseString("desc_id", null);
    category         = jsonData.ParseString("category", null);
    num_matches      = jsonData.ParseInt("num_matches", 0);
    limit_level      = jsonData.ParseInt("limit_level", 0);
    stars            = jsonData.ParseInt("stars", 0);
    baseQuick        = BC_Json.utils.ParsePrice(jsonData.GetObject("quick"));
    quickSkipAds     = jsonData.ParseInt("quickskipads", 0);
    var jsonCost     = jsonData.GetObject("cost");
    baseCost         = BC_Json.utils.ParsePrice(jsonCost);
    baseEnergyCost   = jsonCost.ParseInt("energy", 0);
    // The change-match cost is always in gems only.
    baseChangeMatchCost.coins = 0;
    baseChangeMatchCost.gems = jsonData.ParseInt("changeMatchCost", 0);
    basePrizes       = jsonData.ParseArrayFromJSON<ChallengePrize>("prizes");

    //When parsing a descriptor we basically want to generate a local copy
    //on which we can apply modifiers and get real descriptor
    realEnergy = baseEnergyCost;
    realCost = baseCost;
    realQuick = baseQuick;
    realQuickChangeMatch = baseChangeMatchCost;
    realPrizes = null;
    if (basePrizes != null) {
      realPrizes = new ChallengePrize[basePrizes.Length];
      for (int i = 0; i < basePrizes.Length; ++i) {
        realPrizes[i] = new ChallengePrize();
        realPrizes[i].coins = basePrizes[i].coins;
        realPrizes[i].gems  = basePrizes[i].gems;
      }
    }
  }
}
