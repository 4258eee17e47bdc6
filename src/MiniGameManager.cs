/*
 * Tracks minigame status per character id, plus the MinigameConfiguration currently selected.
 * Synchronize builds a GetMiniGameStatus command whose completion replaces the whole status map
 * through ParseMinigameStatus. Between synchronizations the map is changed locally: UnlockMini and
 * QuickSkipMinigame unlock entries, UpdateMinigameCounter counts plays and sets a cooldown, and
 * CancelPandingActivities drops a character's entry.
 */
using System.Collections.Generic;

public class MiniGameManager : Singleton<MiniGameManager>
{
    public System.Action<string, string> OnMiniUnlocked;

    private MinigameConfiguration miniConfig;
    private Dictionary<string, MinigameStatusData> miniStatus;

    public MiniGameManager()
    {
        miniConfig = null;
        miniStatus = new Dictionary<string, MinigameStatusData>();
    }

    public void ResetState()
    {
        miniConfig = null;
        miniStatus.Clear();
    }

    public MinigameConfiguration MiniConfig
    {
        get
        {
            return miniConfig;
        }
    }

    public MinigameStatusData GetStatusData(string characterId)
    {
        // The lookup getters return null when the character has no entry rather than throwing.
        if (miniStatus != null && miniStatus.ContainsKey(characterId))
        {
            return miniStatus[characterId];
        }
        return null;
    }

    public MinigameStatus GetMiniStatus(string characterId, string mini)
    {
        
        if (miniStatus != null && miniStatus.ContainsKey(characterId))
        {
            return miniStatus[characterId].GetStatus(mini);
        }
        return null;
    }


    public MinigameStatus GetMiniStatus(string mini)
    {
        Character character = CharacterManager.CurrentCharacter();
        if (character != null)
        {
            return GetMiniStatus(character.id, mini);
        }
        return null;
    }

    public void QuickSkipMinigame(Character character, TrainingActivity minigame, int percent, System.DateTime unlockTime)
    {
        MiniGameUnlock cmd = new MiniGameUnlock(minigame, character);
        // The cost sent to the server is read from GameActivities.LastPrice when the command is
        // built.
        cmd.SetArg("cost.coins", GameActivities.LastPrice.coins);
        cmd.SetArg("cost.gems", GameActivities.LastPrice.gems);
        cmd.SetArg("percent", percent);
        cmd.SetArg("unlock_time", DateTimeUtils.ToTimeStamp(unlockTime));
        cmd.Send();
        cmd.OnComplete += (AsyncCommand obj) =>
        {
            // Only after the server completes the unlock is the price applied locally and the
            // minigame unlocked in the map.
            GameActivities.ApplyPriceCost("QuickSkip", minigame.weight_category + minigame.category);
            UnlockMini(character.id, minigame.id);
        };
    }

    public void UnlockMini(string characterId, string mini)
    {
        // A character with no entry is ignored here, whereas UpdateMinigameCounter creates one.
        if (miniStatus != null && miniStatus.ContainsKey(characterId))
        {
            miniStatus[characterId].Unlock(mini);
        }
    }

    public void UpdateMinigameCounter(TrainingActivity mini, string character)
    {
        MinigameStatusData cData = null;
        if(character == null)
        {
            DbgUtil.Error("CHARACTER IS NULL");
            return;
        }

        // The first play for an unknown character creates and registers an empty status entry.
        if (!miniStatus.ContainsKey(character))
        {
            cData = CreateStatusDataForCharacter(character);
        }
        else
        {
            cData = miniStatus[character];
        }

        MinigameStatus mData = cData.GetOrCreate(mini.id);

        mData.counter++;

        // Once the counter reaches limit_counter, the next available date becomes now plus
        // recovery_time seconds. With a limit of 3, the third play sets the date. The counter is
        // not reset here.
        if (mData.counter >= mini.miniParams.limit_counter)
        {
            mData.nextAvailableDate = DateTimeUtils.AddSeconds(ChallengeClient.Now, mini.miniParams.recovery_time);
        }
    }

    public void SetMinigame(MinigameConfiguration configuration)
    {
        miniConfig = configuration;
    }

    /// <summary>
    /// The command is returned without being sent, so the caller must send it for OnDataReceived to
    /// run.
    /// </summary>
    public AsyncCommand Synchronize()
    {
        AsyncCommand cmd = new GetMiniGameStatus();
        cmd.OnComplete += OnDataReceived;
        return cmd;
    }

    public void ResetMiniConfiguration()
    {
        miniConfig = null;
    }

    public void CancelPandingActivities(Character character)
    {
        if (miniStatus != null && miniStatus.ContainsKey(character.id))
        {
            miniStatus.Remove(character.id);
        }
    }

    public void ParseMinigameStatus(object jsonData)
    {
        List<object> jsonArray = jsonData as List<object>;

        // The whole map is replaced, so local counters and unlocks not yet on the server are
        // discarded. Entries that are not non-empty JSON objects are skipped. A repeated character
        // id makes Dictionary.Add throw.
        miniStatus = new Dictionary<string, MinigameStatusData>(jsonArray.Count);

        foreach (object obj in jsonArray)
        {
            BC_Json.JsonObject dictionaryEntry = obj as BC_Json.JsonObject;
            if (dictionaryEntry != null && dictionaryEntry.Count > 0)
            {
                MinigameStatusData mData = dictionaryEntry.ParseFromJSON<MinigameStatusData>();
                miniStatus.Add(mData.character, mData);
            }
        }
    }

    private void OnDataReceived(AsyncCommand command)
    {
        List<object> jsonList = command.GetJsonList();
        // A null or empty reply keeps the current status instead of clearing it.
        if (jsonList != null && jsonList.Count > 0)
        {
            ParseMinigameStatus(jsonList);
        }
    }

    private MinigameStatusData CreateStatusDataForCharacter(string character)
    {
        MinigameStatusData stsData = new MinigameStatusData();

        stsData.character = character;
        // The capacity of 8 is only an initial size; more minigames can be added.
        stsData.minis = new Dictionary<string, MinigameStatus>(8);
        miniStatus.Add(character, stsData);
        return stsData;
    }
}
