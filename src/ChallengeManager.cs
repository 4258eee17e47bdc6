/*
 * Keeps a per-boxer cache of challenges, keyed by character id, and drives the server calls that
 * start challenges, start and finish matches, change opponents and quick-unlock. Each request
 * method builds a command, sends it and attaches a completion handler. The handlers parse the
 * reply, update the cached BoxerChallenges (above all its current challenge), apply costs, XP,
 * belts and stats, and then raise the matching event for UI listeners. Initialize must run before
 * GetContainerForCharacter, since it fills the category table. Several handlers find the boxer
 * through CharacterManager.CurrentCharacter rather than from the reply.
 */
using System;
using System.Collections.Generic;
using BC_Json;

public class ChallengeManager : Singleton<ChallengeManager>
{
    /// <summary>
    /// Category table keyed by category id. It stays null until Initialize runs.
    /// </summary>
    SortedList<string, ChallengeCategory> _categories;
    /// <summary>
    /// Per-boxer challenge state keyed by character id. Entries are made lazily by
    /// GetCreateBoxerChallenges.
    /// </summary>
    SortedList<string, BoxerChallenges> _boxerChallenges;

    public event Action OnChallengesLoaded;
    public event Action OnChallengesUpdated;
    public event Action<Challenge> OnChallengeStarted;
    public event Action<Challenge> OnChallengeCompleted;
    public event Action<Challenge> OnChallengeStartFailure;
    public event Action<Challenge> OnMatchCompleted;
    public event Action<Challenge> OnMatchStarted;
    public event Action<Challenge> OnOpponentChanged;
    public event Action<Challenge> OnQuickUnlock;

    public ChallengeManager()
    {
        _boxerChallenges = new SortedList<string, BoxerChallenges>(10);
    }

    public void ResetState()
    {
        _boxerChallenges.Clear();
    }

    public void Initialize()
    {
        // Capacity is the database count, so the table need not grow. SortedList.Add throws on a
        // repeated category id.
        _categories = new SortedList<string, ChallengeCategory>(GameDatabase.Instance.ChallengeCategories.Count);
        foreach (var cat in GameDatabase.Instance.ChallengeCategories)
        {
            _categories.Add(cat.id, cat);
        }
    }

    public ChallengeCategory GetContainerForCharacter(Character character)
    {
        // Category ids follow the character's level, so a level 3 character maps to CAT_LEVEL_3.
        // The indexer throws if no such category was loaded.
        string cat_id = string.Format("CAT_LEVEL_{0}", character.level);
        return _categories[cat_id];
    }

    public Challenge GetRunningChallenge(Character character)
    {
        BoxerChallenges boxChallenges;
        // A plain lookup that never creates an entry. It returns the stored current challenge
        // whatever its progress, unlike CurrentChallenge.
        if (!_boxerChallenges.TryGetValue(character.id, out boxChallenges))
        {
            return null;
        }

        return boxChallenges.current;
    }

    public IDictionary<string, Challenge> GetChallengesDict(Character character)
    {
        BoxerChallenges boxChallenges;
        if (!_boxerChallenges.TryGetValue(character.id, out boxChallenges))
        {
            return null;
        }
        // Returns the cached dictionary itself, so changes made by callers alter the cache.
        return boxChallenges.challengeLockup;
    }

    public IList<Challenge> GetChallengesArray(Character character)
    {
        BoxerChallenges boxChallenges;
        if (!_boxerChallenges.TryGetValue(character.id, out boxChallenges))
        {
            return null;
        }
        return boxChallenges.orderdedChallenge;
    }

    BoxerChallenges GetCreateBoxerChallenges(Character boxer)
    {
        // Find-or-create: a boxer seen for the first time gets an empty BoxerChallenges; a null
        // boxer yields null.
        if (boxer != null)
        {
            BoxerChallenges boxChallenges;
            if (!_boxerChallenges.TryGetValue(boxer.id, out boxChallenges))
            {
                boxChallenges = new BoxerChallenges(boxer);
                _boxerChallenges.Add(boxer.id, boxChallenges);
            }
            return boxChallenges;
        }

        return null;
    }

    public bool HasRunningChallenge(Character character)
    {
        // Uses the creating lookup, so asking about an unknown boxer also adds an empty entry for
        // it.
        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
        return (boxChallenges != null && boxChallenges.current != null);
    }

    public int GetNumRunningChallenge(Character character)
    {
        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
        // Returns 0 only when the boxer has an entry with no current challenge. Every other case,
        // including a null character, gives 1.
        if (boxChallenges != null && boxChallenges.current == null)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    public Challenge CurrentChallenge
    {
        get
        {
            // A stored current challenge is returned only while a match is in progress or after
            // its last match; otherwise the result is null.
            BoxerChallenges boxChallenges = GetCreateBoxerChallenges(CharacterManager.CurrentCharacter());
            if (boxChallenges.current != null)
            {
                if (boxChallenges.current.in_progress || boxChallenges.current.WasLastMatch())
                {
                    return boxChallenges.current;
                }
            }
            return null;
        }
    }

    public void RemoveBoxerChallenges(Character character)
    {
        _boxerChallenges.Remove(character.id);
    }

    public void ResetBoxerChallenges(Character character)
    {
        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
        boxChallenges.Reset();
    }

    public ChallengeCommand Syncronize()
    {
        // No Send is made here, so the caller sends the returned command. The reply is a list of
        // running challenges, each with a boxer_id, which ProcessRunningChallenges merges into the
        // cache.
        ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/challenges/matches/running");
        cmd.OnComplete += (command) =>
        {
            ProcessRunningChallenges(command.GetJsonList());
        };

        return cmd;
    }

	public AsyncCommand LoadMatches(Character boxer, ChallengeCategory container = null)
    {
        // With no category given, the boxer's level picks one through GetContainerForCharacter.
        if(container == null)
            container = GetContainerForCharacter(boxer);
		ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Get, "/challenges/matches/new");
		cmd.SetArg("container_id", container.id);
		cmd.SetArg("character_id", boxer.id);
		cmd.Send();
		cmd.OnComplete += HandleMatchesLoaded;

		return cmd;
    }

    public HttpCommand StartChallenge(Challenge challenge)
    {
        ChallengeStart cmd = new ChallengeStart(challenge);
        // The cost sent is GameActivities.LastPrice rather than one computed from the challenge;
        // the energy sent is read from the challenge itself.
        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
        cmd.SetArg("energy", challenge.EnergyCost);
        cmd.Send();
        cmd.OnComplete += HandleChallengeStarted;
        // On success HandleChallengeStarted makes this challenge current. On failure only
        // OnChallengeStartFailure is raised, with the same challenge.
        cmd.OnFailure += HandleChallengeStartFailure;

        return cmd;
    }

    public void StartTutorialChallenge()
    {
        //create challenge
        Character character = CharacterManager.CurrentCharacter();
        // A running challenge is resumed in tutorial mode instead of asking the server for a new
        // tutorial challenge.
        Challenge chal = GetRunningChallenge(character);
        if (chal == null)
        {
            ChallengeCommand tutoralCmd = new ChallengeCommand(HttpVerb.Post, "/challenges/arena/tutorial");
            tutoralCmd.SetArg("character_id", character.id);
            tutoralCmd.SetArg("challenge_id", "TUTORIAL_CHALLENGE");
            tutoralCmd.Send();
            tutoralCmd.OnComplete += HandleTutorialChallengeStarted;
        }
        else
        {
            StartResumeMatch(chal, true);
        }
    }

    public void StartMatch(Challenge challenge, bool tutorialMode)
    {
        ChallengeFightMatch start_match_cmd = new ChallengeFightMatch(challenge.ChallengeId, challenge.Player.id, challenge.NextMatch);
        start_match_cmd.OnComplete += (command) =>
        {
            var cmdResult = command.GetJsonObject();
            
            // The server's match seed is stored on the challenge before the battle is built; a
            // reply without one gives 0.
            challenge.MatchSeed = cmdResult.ParseLong("match_seed", 0L);
            StartResumeMatch(challenge, tutorialMode);
        };
        start_match_cmd.Send();
    }

    public void StartResumeMatch(Challenge challenge, bool tutorialMode)
    {
		// If results for the next match already exist, the battle is replayed from them. Otherwise
		// a fresh battle is made.
		if(challenge.HasResultsForFight(challenge.NextMatch))
		{
			challenge.ReplayBattle(challenge.NextMatch, tutorialMode);
		}
		else
		{
			challenge.MakeCurrentBattle(0, tutorialMode, false);
		}
    
        // Raised at once, with no server reply awaited; ChallengeMatchListController listens for
        // it to load the fight.
        if(OnMatchStarted != null)
            OnMatchStarted(challenge);
    }

    public void CompleteMatch(Challenge currentChallenge)
    {
        if (currentChallenge.in_progress)
        {
            // in_progress is cleared before sending, so a second call for the same match sends
            // nothing.
            currentChallenge.in_progress = false;
            Dictionary<string, object> json_results = currentChallenge.CurrentResults.ToJSON();
            string other = JSON.Serialize(json_results);
            ChallengeBattleCompleted match_completed_cmd = new ChallengeBattleCompleted(currentChallenge.ChallengeId, currentChallenge.Player.id);
            // Results travel as one JSON string built from CurrentResults, together with the id of
            // the match just played.
            match_completed_cmd.SetArg("match_results", other);
            match_completed_cmd.SetArg("match_id", currentChallenge.CurrentMatch);
            match_completed_cmd.OnComplete += HandleMatchCompletedSuccess;
            match_completed_cmd.Send();
        }
        //Just to be safe
        Singleton<PlayerData>.Instance.Tutorial.CombatTutorialCompleted = true;
    }

    public void CompleteChallenge(Challenge challenge)
    {
        if (challenge.is_active)
        {
            // is_active is cleared first, so completion is sent only once. Rewards are applied in
            // HandleChallengeCompleted when the server answers.
            challenge.is_active = false;
            var completedChallengeCmd = new ChallengeCompleted(challenge.ChallengeId, challenge.Player.id);
            completedChallengeCmd.OnComplete += HandleChallengeCompleted;
            completedChallengeCmd.Send();
        }
        if (Singleton<PlayerData>.Instance.Tutorial.secondTutorial.IsRunning)
        {
            Singleton<PlayerData>.Instance.Tutorial.CombatTutorialCompleted = true;
        }
    }

    public void ChangeChallengeOpponent(Challenge challenge)
    {
        ChallengeCommand cmd = new ChallengeCommand(HttpVerb.Post, "/challenges/arena/change_match");
        cmd.SetArg("challenge_id", challenge.ChallengeId);
        cmd.SetArg("character_id", challenge.Player.id);
        cmd.SetArg("match_id", challenge.NextMatch);
        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);

        cmd.OnComplete += (obj) =>
        {
            // Reads the reply from the captured cmd. Its data string replaces the opponent at
            // NextMatch, and then the price is charged locally.
            var json = cmd.GetJsonObject();
            challenge.UpdateMatch(challenge.NextMatch, json.ParseString("data", null));
            GameActivities.ApplyPriceCost("Challenge", "ChangeOpponent");

            if (OnOpponentChanged != null)
                OnOpponentChanged(challenge);
        };
        cmd.Send();
    }

    public void QuickUnlock(Challenge challenge, int percent, DateTime unlockTime)
    {
        ChallengeQuickUnlock cmd = new ChallengeQuickUnlock(challenge);
        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
        cmd.SetArg("percent", percent);
        // The unlock time is sent as a timestamp made by DateTimeUtils.
        cmd.SetArg("unlock_time", DateTimeUtils.ToTimeStamp(unlockTime));
        cmd.OnComplete += HandleQuickUnlockSuccess;
        cmd.Send();
    }

    void ProcessRunningChallenges(IList<object> challengeList)
    {
        if (challengeList != null)
        {
            CharacterManager charManager = Singleton<CharacterManager>.Instance;
            foreach (var item in challengeList)
            {
                // Each entry's boxer_id is mapped to a known character. That boxer's entry is
                // created if needed, and the challenges are added to it, setting current when one
                // is named.
                BC_Json.JsonObject item_dict = item as BC_Json.JsonObject;
                string boxer_id = item_dict.ParseID("boxer_id");
                Character character = charManager.GetCharacterById(boxer_id);
                BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
                boxChallenges.ParseFromJSON(item_dict);
            }
        }
    }

    void HandleMatchesLoaded(AsyncCommand cmd)
    {
        BC_Json.JsonObject json_doc = cmd.GetJsonObject();
        // The reply names the boxer, so results go to that boxer even if it is not the current
        // character. Challenges with known ids replace cached ones in place.
        string boxer_id = json_doc.ParseID("boxer_id");
        Character character = Singleton<CharacterManager>.Instance.GetCharacterById(boxer_id);

        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
        IList<object> challengesData = json_doc.GetList("challenges");
        foreach (var item in challengesData)
        {
            Challenge challenge = new Challenge(character);
            challenge.ParseFromJSON(item);
            boxChallenges.AddChallenge(challenge);
        }

        if (OnChallengesLoaded != null)
            OnChallengesLoaded();
    }

    void HandleTutorialChallengeStarted(AsyncCommand cmd)
    {
        Character character = CharacterManager.CurrentCharacter();
        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
        Challenge challenge = new Challenge(character);
        // The reply becomes the current challenge without the ChallengeStart step. It is unlocked
        // at once, and its match begins in tutorial mode.
        challenge.ParseFromJSON(cmd.Result);

        boxChallenges.current = challenge;
        boxChallenges.current.Unlock();
        StartResumeMatch(challenge, true);
    }

    void HandleMatchCompletedSuccess(AsyncCommand cmd)
    {
        MatchCompletedResult result = new MatchCompletedResult();
        result.ParseFromJSON(cmd.Result);
        Challenge currChallenge = GetRunningChallenge(CharacterManager.CurrentCharacter());

        // Career and player stats and the win flag are all taken from CurrentResults before
        // BattleCompleted is handed the server result.
        currChallenge.Player.career.UpdateMatchStats(currChallenge.CurrentResults);
        Singleton<PlayerData>.Instance.Stats.UpdateMatchStats(currChallenge);

        // A winner value of 0 counts as a won match here.
        bool wonMatch = currChallenge.CurrentResults.winner == 0;

        currChallenge.BattleCompleted(result);

        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHALLENGE_MATCH_COMPLETED);

        if (wonMatch)
        {
            Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHALLENGE_MATCH_WON);
        }
        else if(GameEvents.ShouldHintBuyItem(Singleton<PlayerData>.Instance.Stats[PlayerStats.Field.totalLosses]) )
        {
            GameManager.Instance.Events.AddCharacterEvent(GameEvents.BoxerEvent.TOO_MANY_LOSES, currChallenge.Player);
        }

        if (OnMatchCompleted != null)
            OnMatchCompleted(currChallenge);
    }

    void HandleChallengeCompleted(AsyncCommand cmd)
    {
        ChallengeCompletedStatus result = new ChallengeCompletedStatus();
        result.ParseFromJSON(cmd.Result);

        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(CharacterManager.CurrentCharacter());
        if (result.earnBelts != null && result.earnBelts.Length > 0)
        {
            // Each earned belt id is looked up, given to the boxer and counted in stats. It is
            // then announced both as a global event and as a boxer event.
            for (int i = 0; i < result.earnBelts.Length; ++i)
            {
                var id = result.earnBelts[i];
                ChallengeBelt belt = GameDatabase.Instance.GetBeltById(id);
                boxChallenges.current.Player.EarnBelt(belt);

                Singleton<PlayerData>.Instance.Stats.IncrementBelts(boxChallenges.current.Player, belt.id);
                Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.BELT_ACHIEVED);
                GameManager.Instance.Events.AddCharacterEvent(GameEvents.BoxerEvent.BELT_EARNED, boxChallenges.current.Player);
            }
        }

        // XP is applied first. The returned level-up flag decides at the end whether the boxer's
        // whole challenge cache is cleared.
        bool levelUp = GameActivities.ApplyBattleXp(boxChallenges.current.Player, result.earnedXp);
        // Prize gains are applied only for a won challenge.
        if (boxChallenges.current.is_won)
        {
            ChallengePrize prize = boxChallenges.current.Reward;
            GameActivities.ApplyChallengeGains(boxChallenges.current, prize);
        }

        UserScores scores = Singleton<PlayerData>.Instance.Scores;
        foreach (var it in result.scores)
        {
            // Score values arrive as objects and are converted to int before being stored.
            scores.SetScore(it.Key, Convert.ToInt32(it.Value));
        }

        //Check Tournament challenge completion
        Singleton<TournamentManager>.Instance.OnChallengeCompleted(boxChallenges.current);


        if (result.injury != null)
        {
            boxChallenges.current.Player.SetInjury(result.injury.ParseString("severity", null), result.injury.ParseTime("end"), result.injury.ParseTime("start"));
        }

        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.CHALLENGE_COMPLETED, boxChallenges.current.ChallengeId);

        // Listeners run before ChallengeCompleted is handed the result.
        if (OnChallengeCompleted != null)
            OnChallengeCompleted(boxChallenges.current);

        boxChallenges.current.ChallengeCompleted(result);

        // An injured boxer gets an INJURED event and an analytics record with weight and severity.
        if (boxChallenges.current.Player.Injured)
        {
            GameManager.Instance.Events.AddCharacterEvent(GameEvents.BoxerEvent.INJURED, boxChallenges.current.Player);
            Analytics.SendDesignEvent(
			       Analytics.EventArea.GP, "BOXER_INJURIES", 
			                          "Injured", boxChallenges.current.Player.Weight, boxChallenges.current.Player.InjurySeverity
			);
        }

		// On a level-up (the level selects the category in GetContainerForCharacter), or during
		// the main tutorial, every cached challenge for the boxer is dropped. Otherwise only
		// current is cleared, and the rest stay listed.
		if(levelUp || SingletonMonobehavior<Tutorial>.Instance.MainTutorial.IsRunning)
		{
			boxChallenges.Reset();
		}
		else
		{
	        boxChallenges.current = null;
		}
    }

    void HandleQuickUnlockSuccess(AsyncCommand cmd)
    {
        var quick_cmd = cmd as ChallengeQuickUnlock;
        // The challenge travels on the command itself, so no lookup is needed. The price is
        // charged under the current tournament tier.
        Challenge challenge = quick_cmd.descriptor;
        challenge.Unlock();

        GameActivities.ApplyPriceCost("QuickSkip", TournamentManager.Instance.currentTier);

        if (OnQuickUnlock != null)
            OnQuickUnlock(challenge);
    }

    void HandleChallengeStarted(AsyncCommand cmd)
    {
        var start_cmd = cmd as ChallengeStart;
        Character character = CharacterManager.CurrentCharacter();
        BoxerChallenges boxChallenges = GetCreateBoxerChallenges(character);
        string tier = Singleton<TournamentManager>.Instance.currentTier;

        // The started challenge becomes current and reads its start data from the reply. Energy
        // and price are charged only after the server has accepted.
        boxChallenges.current = start_cmd.descriptor;
        boxChallenges.current.ChallengeStarted(cmd.GetJsonObject());
        GameActivities.ApplyEnergyCost(boxChallenges.current.EnergyCost, character, "Challenge", tier);
        GameActivities.ApplyPriceCost("Challenge", tier);

        if (OnChallengeStarted != null)
            OnChallengeStarted(boxChallenges.current);
    }

    void HandleChallengeStartFailure(AsyncCommand cmd)
    {
        var start_cmd = cmd as ChallengeStart;

        if (OnChallengeStartFailure != null)
            OnChallengeStartFailure(start_cmd.descriptor);
    }
}
