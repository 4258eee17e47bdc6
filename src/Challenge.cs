/*
 * Holds one multi-match challenge: the player character, an ordered list of opponents, a status
 * with current and next match indices and seeds, the stored result of each match, lock times and a
 * bit mask of flags. It is filled either by ParseFromJSON after the Character-only constructor, or
 * by the preview constructor with a single adversary. MakeCurrentBattle builds a ChallengeBattle
 * against next_match and makes it current. AddMatchResults stores that match's result and recounts
 * victories. BattleCompleted takes the next index from the match outcome, while ChallengeStarted
 * and ChallengeCompleted reset or replace the whole state. Opponent items come from a generator
 * reseeded per match index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using BC_Json;

/// <summary>
/// Represents a challenge with all its fights and rules.
/// </summary>
public class Challenge {
  /// <summary>
  /// Flag values OR'd into _bits and read or written through the boolean properties below via
  /// setBits. BattleCompleted and ChallengeStarted overwrite the whole mask with BITS_ACTIVE, which
  /// clears every other flag, including hint and availability.
  /// </summary>
  const int   BITS_ACTIVE         = 0x0001; //!< Active challenge
  const int   BITS_PROGRESS       = 0x0002; //!< Still in progress
  const int   BITS_LOST           = 0x0004; //!< Lost the challenge
  const int   BITS_SHOW_ACTION    = 0x0008; //!< Still demo text
  const int   BITS_WON            = 0x0010; //!< Won the challenge
  const int   BITS_NEW_CHALLENGE  = 0x0020; //!< Unlocked challenge
  const int   BITS_HINT_SHOWN     = 0x0400; //!< Demo first battle
  const int   BITS_AVAILABLE      = 0x0800; //!< Remote available

  // Fields
  /// Challenge metadata
  private ChallengeDescription _descriptor;
  /// Combat data
  private List<Character>     _fights;
  /// Currently active battle
  private ChallengeBattle     _currentBattle;
  /// Player
  private Character           _character;
  /// Challenge status
  private ChallengeStatus     _status;
  /// Random seed to generate rewards and similar
  private RandomGenerator     _generator;
  /// First time, initialize items
  private bool      _generateItems;
  /// Bit flags to mark interesting stuff
  private int       _bits;
  /// Challenge unique identifier, used to connect with remote services
  private string    _challengeId;
  /// Date when challenge continues. If MinValue, it's usable
  private DateTime  _unlockDate;
  /// When the current day has been applied
  private DateTime  _unlockStart;
  /// Results of every fight
  private List<ChallengeMatchResults> _matchResults;

  public ChallengeBattle CurrentBattle { get { return _currentBattle; } }
  public string ChallengeId { get { return _challengeId; } }
  public ChallengeDescription Description { get { return _descriptor; } }
  public string CategoryId { get { return _descriptor.category; } }

  public Character Player { get { return _character; } }

  /// <summary>
  /// Indexes _fights by the status index, so the List indexer throws if that index is past the
  /// parsed fights.
  /// </summary>
  public Character CurrentOpponent { get { return _fights[_status.current_match]; } }
  public Character NextOpponent { get { return _fights[_status.next_match]; } }

  public Character GetMatch(int matchIndex) { return _fights[matchIndex]; }

  public int NumMatches { get { return _descriptor.num_matches; } }
  public bool MultiMatch { get { return _descriptor.num_matches > 1; } }
  public int CurrentMatch { get { return _status.current_match; } }
  public int NextMatch { get { return _status.next_match; } }
  /// <summary>
  /// Opponents may be swapped only while no battle is marked in progress.
  /// </summary>
  public bool CanChangeMatch { get { return !in_progress; } }

  /// <summary>
  /// With 3 matches, this is true only when current_match is 2.
  /// </summary>
  public bool IsLastMatch() { return _status.current_match == (_descriptor.num_matches - 1); }

  public bool HasFights { get { return _fights.Count > 0; } }

  public DateTime UnlockDate { get { return _unlockDate; } }
  public DateTime UnlockStart { get { return _unlockStart; } }

  /// <summary>
  /// DateTime.MinValue is never later than now, so a cleared date always reads as unlocked.
  /// </summary>
  public bool IsLocked(DateTime now) { return _unlockDate > now; }
  public void Unlock() { _unlockDate = DateTime.MinValue; _unlockStart = DateTime.MinValue; }
  /// <summary>
  /// Moves both dates earlier by delta seconds; for example, a delta of 60 moves the unlock one
  /// minute sooner. MinValue is skipped because it marks "no lock", and subtracting from it would
  /// throw.
  /// </summary>
  public void ReduceLockTime(int delta) {
    if (_unlockDate != DateTime.MinValue) {
      _unlockDate = _unlockDate.AddSeconds(-delta);
    }
    if (_unlockStart != DateTime.MinValue) {
      _unlockStart = _unlockStart.AddSeconds(-delta);
    }
  }

  /// <summary>
  /// True once a result has been stored for the match being played, i.e. there are more stored
  /// results than the current index.
  /// </summary>
  public bool NeedShowResults { get { return in_progress && HasCurrentBattleResults(); } }

  /// <summary>
  /// With 3 matches, next_match reaches 3 after the final match is done; a lost challenge also
  /// counts as finished.
  /// </summary>
  public bool WasLastMatch() { return is_lost || (_status.next_match == _descriptor.num_matches); }

  public int NumVictories { get { return _status.numVictories; } }

  public ChallengeMatchResults CurrentResults { get { return _matchResults[_status.current_match]; } }
  public ChallengeMatchResults GetMatchResults(int matchIndex) { return _matchResults[matchIndex]; }
  public int NumResults { get { return _matchResults.Count; } }

  /// <summary>
  /// Results are stored in match order, so a fight has a result when the count exceeds its index.
  /// </summary>
  public bool HasResultsForFight(int fightIndex) { return _matchResults.Count > fightIndex; }
  public bool HasCurrentBattleResults() { return  _matchResults.Count > _status.current_match; }

  /// <summary>
  /// The expected case is that exactly current_match results exist, so the new one lands at index
  /// current_match. The other branches log an error and still keep the result.
  /// </summary>
  public void AddMatchResults(ChallengeMatchResults fightResult) {
    if (_matchResults.Count < NumMatches) {
      if (_matchResults.Count == _status.current_match) {
        _matchResults.Add(fightResult);
      } else if (_matchResults.Count < _status.current_match) {
        DbgUtil.Error("Current Results:{0}. Add More", _matchResults.Count);
        _matchResults.Add(fightResult);
      } else {
        DbgUtil.Error("Current Results:{0}. Substitute", _matchResults.Count);
        _matchResults[_status.current_match] = fightResult;
      }
    } else {
      // The list is already full, so the slot for current_match is overwritten instead of growing
      // past NumMatches.
      DbgUtil.Error("Adding more results than matches");
      _matchResults[_status.current_match] = fightResult;
    }
    // Victories are always recounted from the whole list, so replaced results are handled too.
    SyncNumVictories();
  }

  /// <summary>
  /// Only the first prize entry is exposed here, after modifiers have been applied.
  /// </summary>
  public ChallengePrize Reward { get { return _descriptor.realPrizes[0]; } }
  public int EnergyCost { get { return _descriptor.realEnergy; } }
  public VirtualCurrency.Credits QuickCost { get { return _descriptor.realQuick; } }
  public VirtualCurrency.Credits QuickChangeCost { get { return _descriptor.realQuickChangeMatch; } }
  public VirtualCurrency.Credits Cost { get { return _descriptor.realCost; } }

  /// Instantiates empty challenge to populate from JSON
  public Challenge(Character character) {
    _fights = null;
    _challengeId = null;
    _bits = 0;
    _generator = null;
    _character = character;
    _descriptor = null;
    _generateItems = true;
    _unlockDate = DateTime.MinValue;
  }

  /// Instantiates preview challenge
  public Challenge(long matchSeed, Character player, Character adversary) {
    _fights = new List<Character>(1);
    _status = new ChallengeStatus();
    _generator = new RandomGenerator();
    _descriptor = null;
    _challengeId = null;
    _unlockDate = DateTime.MinValue;
    _bits = BITS_ACTIVE | BITS_PROGRESS | BITS_SHOW_ACTION;
    _fights.Add(adversary);
    _currentBattle = null;
    _character = player;
    _status.challengeSeed = matchSeed;
    _status.matchSeed = matchSeed;
    _generator.SetSeed(_status.challengeSeed, 0);
  }

  /// <summary>
  /// Sets or clears every bit in bitmask together.
  /// </summary>
  private void setBits(int bitmask, bool value) {
    if (value) {
      _bits |= bitmask;
    } else {
      _bits &= ~bitmask;
    }
  }

  public long MatchSeed {
    set { _status.matchSeed = value; }
    get { return _status.matchSeed; }
  }

  public bool is_active {
    set { setBits(BITS_ACTIVE, value); }
    get { return (_bits & BITS_ACTIVE) != 0; }
  }

  public bool show_action {
    set { setBits(BITS_SHOW_ACTION, value); }
    get { return (_bits & BITS_SHOW_ACTION) != 0; }
  }

  public bool is_lost {
    set { setBits(BITS_LOST, value); }
    get { return (_bits & BITS_LOST) != 0; }
  }

  public bool is_won {
    set { setBits(BITS_WON, value); }
    get { return (_bits & BITS_WON) != 0; }
  }

  public bool in_progress {
    set { setBits(BITS_PROGRESS, value); }
    get { return (_bits & BITS_PROGRESS) != 0; }
  }

  public bool hint_shown {
    set { setBits(BITS_HINT_SHOWN, value); }
    get { return (_bits & BITS_HINT_SHOWN) != 0; }
  }

  public bool is_new_challenge {
    set { setBits(BITS_NEW_CHALLENGE, value); }
    get { return (_bits & BITS_NEW_CHALLENGE) != 0; }
  }

  public bool is_available {
    set { setBits(BITS_AVAILABLE, value); }
    get { return (_bits & BITS_AVAILABLE) != 0; }
  }

  /// <summary>
  /// Order matters here. The status must be parsed before current_match is chosen, and the
  /// generator is seeded only after that index is known. Fights are parsed last so the rematch
  /// array can be sized to them, and victories are counted from the parsed results.
  /// </summary>
  public void ParseFromJSON(object data) {
    var jsonData = data as JsonObject;
    _descriptor = new ChallengeDescription();
    _status     = new ChallengeStatus();
    _generator  = new RandomGenerator();
    _fights     = new List<Character>(3);

    var jsonDesc = jsonData.GetObject("data");
    _descriptor.ParseFromJSON(jsonDesc);
    _challengeId   = jsonDesc.ParseString("challenge_id", null);

    _bits            = jsonData.ParseInt("bits", 0);

    _status.ParseFromJSON(jsonData.GetObject("status"));
    _matchResults = jsonData.ParseListFromJSON<ChallengeMatchResults>("results");

    // A challenge that was in progress resumes at next_match, and its first-battle hint is treated
    // as already seen.
    if (in_progress) {
      _status.current_match = _status.next_match;
      hint_shown      = true;
    } else {
      _status.current_match = 0;
    }
    _currentBattle = null;
    _character = Player;
    _generator.SetSeed(_status.challengeSeed, _status.current_match);

    _unlockDate = jsonData.ParseTime("unlock_date");
    _unlockStart = jsonData.ParseTime("unlock_start");
    SetRawFights(jsonData.GetList("fights"));
    SyncNumVictories();
  }

  /// <summary>
  /// Each entry must be a JSON string; it is parsed into an opponent Character. The rematch flags
  /// are then resized to the new fight count.
  /// </summary>
  void SetRawFights(IList<object> fights) {
    _fights.Clear();
    foreach (string jsondata in fights) {
      var fight = BC_JsonExtensions.ObjectFromJson(jsondata);
      var Enemy = BC_Json.utils.ParseCharacter(fight, false, false);
      _fights.Add(Enemy);
    }
    UpdateRematches();
  }

  /// <summary>
  /// Replaces one opponent and clears its rematch flag. The index must already exist in both
  /// _fights and the rematch array.
  /// </summary>
  public void UpdateMatch(int match, string data) {
    var fight = BC_JsonExtensions.ObjectFromJson(data);
    var character = BC_Json.utils.ParseCharacter(fight, false, false);
    _fights[match] = character;
    _status.rematch[match] = false;
  }

  /// <summary>
  /// Rebuilds a battle for a match that already has a stored result, using player index 0, and
  /// attaches that result. The battle is marked in progress with action display off.
  /// </summary>
  public void ReplayBattle(int fight_id, bool tutorialMode) {
    var resultBattle = GetMatchResults(fight_id);
    _currentBattle = new ChallengeBattle();
    _status.current_match = fight_id;
    _currentBattle.Initialize(this, _character, _fights[fight_id],
                              0, tutorialMode);
    _currentBattle.SetBattleResults(resultBattle);
    in_progress = true;
    show_action = false;
    SyncNumVictories();
  }

  /// <summary>
  /// Betting battles use InitBetting and ignore playerIndex. After the battle is built,
  /// current_match becomes next_match. The result count is expected to equal that index, so that
  /// AddMatchResults can append; a mismatch is only logged.
  /// </summary>
  public void MakeCurrentBattle(int playerIndex, bool tutorialMode, bool betting) {
    var newBattle = new ChallengeBattle();
    if (betting) {
      newBattle.InitBetting(this, _character,
                            _fights[_status.next_match], tutorialMode);
    } else {
      newBattle.Initialize(this, _character,
                           _fights[_status.next_match], playerIndex, tutorialMode);
    }
    _status.current_match = _status.next_match;
    if (_matchResults == null) {
      _matchResults = new List<ChallengeMatchResults>();
    } else if (_matchResults.Count < _status.current_match) {
      DbgUtil.Error("Missing results");
    } else if (_matchResults.Count > _status.current_match) {
      DbgUtil.Error("Too many results!");
    }
    _currentBattle = newBattle;
    in_progress = true;
  }

  /// <summary>
  /// Clears the player's items. The mask is reset to active only, which drops the in-progress flag
  /// before the lost and won outcome flags are applied.
  /// </summary>
  public void BattleCompleted(MatchCompletedResult status) {
    Player.items.Clear();
    _currentBattle = null;
    _status.next_match = status.next_match;
    _bits = BITS_ACTIVE;
    is_lost = status.challenge_lost;
    is_won = status.challenge_won;
  }

  /// <summary>
  /// Runs at most once per instance, and only for instances made with the Character-only
  /// constructor, because the flag starts false otherwise.
  /// </summary>
  public void GenerateRandomItems() {
    if (_generateItems) {
      for (var i=0; i < _fights.Count; ++i) {
        ChooseRandomItems(i);
      }
      _generateItems = false;
    }
  }

  /// <summary>
  /// Resets flags to active only, reloads the status, and clears results and both lock dates for a
  /// fresh start.
  /// </summary>
  public void ChallengeStarted(JsonObject status) {
    _bits = BITS_ACTIVE;
    _status.ParseFromJSON(status);
    _currentBattle = null;
    _matchResults.Clear();
    _unlockDate = DateTime.MinValue;
    _unlockStart = DateTime.MinValue;
  }

  /// <summary>
  /// If a follow-up challenge is supplied, this object is reloaded in place from it. Otherwise the
  /// challenge is deactivated, flagged as new and cleared, and its status is reset.
  /// </summary>
  public void ChallengeCompleted(ChallengeCompletedStatus status) {
    if (status.next_challenge != null) {
      var jsonData = status.next_challenge;
      _bits = jsonData.ParseInt("bits", 0);
      _descriptor.ParseFromJSON(jsonData.GetObject("data"));
      _challengeId = jsonData.GetObject("data").ParseString("challenge_id", null);
      _status.ParseFromJSON(jsonData.GetObject("status"));
      _unlockDate = jsonData.ParseTime("unlock_date");
      _matchResults.Clear();
      SetRawFights(jsonData.GetList("fights"));
    } else {
      _currentBattle = null;
      _matchResults.Clear();
      _status.Reset();
      _bits &= ~BITS_ACTIVE;
      _bits |= BITS_NEW_CHALLENGE;
      _unlockDate = DateTime.MinValue;
      UpdateRematches();
    }
  }

  /// <summary>
  /// Returns false for a missing or empty array or for an index past its end.
  /// </summary>
  public bool IsRematch(int index) {
    if (_status.rematch == null || _status.rematch.Length == 0 ||
        index >= _status.rematch.Length) {
      return false;
    }
    return _status.rematch[index];
  }

  /// <summary>
  /// ORs all flags, so a single true entry is enough.
  /// </summary>
  public bool HasRematches() {
    if (_status.rematch != null && _status.rematch.Length > 0) {
      bool ret = false;
      for (int i=0; i < _status.rematch.Length; ++i) {
        ret |= _status.rematch[i];
      }
      return ret;
    }
    return false;
  }

  /// <summary>
  /// Reallocates only when the length differs from the fight count; a fresh array is all false.
  /// Existing flags survive when the count is unchanged.
  /// </summary>
  void UpdateRematches() {
    if (_status.rematch == null || _status.rematch.Length != _fights.Count) {
      _status.rematch = new bool[_fights.Count];
      for (int i=0; i < _fights.Count; ++i) {
        _status.rematch[i] = false;
      }
    }
  }

  /// Recount victories from match results
  private void SyncNumVictories() {
    _status.numVictories = 0;
    for (var i=0; i < _matchResults.Count; ++i) {
      if (_matchResults[i].winner == 0) {
        _status.numVictories++;
      }
    }
  }

  /// Adds random items to oponents
  /// \param matchIndex Index of fight to generate items
  /// \note The generator is know seeded to only this value
  private void ChooseRandomItems(int matchIndex) {
    // Reseeding with the match index gives each opponent its own sequence, independent of call
    // order. Items at or below the opponent's level form the pool, and their utilities are summed
    // for weighted sampling.
    _generator.SetSeed(_status.challengeSeed, matchIndex);
    var opponent = _fights[matchIndex];
    var level = opponent.level;
    var itemSlots = opponent.ItemSlots;
    var list = GameDatabase.Instance.ShopDB.GetCollectables(opponent.Weight);
    if (list == null || list.Count == 0) {
      return;
    }

    // Copy available items and sum their utilities, we need to be accurate
    var availableItems = new List<ShopItem>(30);
    HashSet<string> slotsUsed = new HashSet<string>();
    float sumUtilities = 0f;
    foreach (var item in list) {
      if (item.limit_level <= level) {
        availableItems.Add(item);
        sumUtilities += item.utilityValue;
      }
    }

    var p = GameDatabase.Instance.Configuration.slotProbabilities;
    // Slot i is filled only while a draw stays at or below slotProbabilities[i]; the first miss
    // stops all further slots. That table needs an entry for each slot index reached.
    for (var i=0; i < itemSlots && sumUtilities > 0f; ++i) {
      var prob = _generator.Random();
      if (prob > p[i]) {
        break;
      }
      //The sample process works correctly only if the sum of probabilities is 1.0
      //but that's not necessarely true in items of the same category
      ShopItem sample = null;
      sample = SampleShopItems(availableItems, _generator.Random(), sumUtilities);
      if (slotsUsed.Contains(sample.category)) {
        continue;
      }
      opponent.EquipItem(sample.id);
      // Every item of the equipped category is removed, along with its utility, so no category is
      // sampled twice. The loop ends once the utility sum reaches 0.
      for (var j=availableItems.Count - 1; j >= 0; --j) {
        if (availableItems[j].category == sample.category) {
          sumUtilities -= availableItems[j].utilityValue;
          availableItems.RemoveAt(j);
        }
      }
    }
  }

  /// <summary>
  /// Weighted pick by cumulative utility. With utilities 2, 3, 5 (sum 10) and prob 0.45, the target
  /// is 4.5: 2 is below it, 2+3=5 is not, so the second item is returned. The list must not be
  /// empty.
  /// </summary>
  private ShopItem SampleShopItems(List<ShopItem> items, float prob, float probSum) {
    int index = 0;
    float cum_prob = prob * probSum;
    float utility = items[0].utilityValue;
    while (utility < cum_prob) {
      index++;
      utility += items[index].utilityValue;
    }
    return items[index];
  }
}
