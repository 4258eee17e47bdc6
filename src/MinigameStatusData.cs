using System.Collections.Generic;
using System;

/// <summary>
/// Represents the status of all available daily mini-games for a single character
/// </summary>
public class MinigameStatusData : JsonParsable {

    public string character; // ID of boxer
    public Dictionary<string, MinigameStatus> minis; // map from card_set_id -> MinigameStatus

    /// <summary>
    /// Every key other than cid is taken as a mini-game id whose value must be a JSON object.
    /// </summary>
    public void ParseFromJSON(object data)
    {
        BC_Json.JsonObject j = data as BC_Json.JsonObject;
        character = j.ParseString("cid", null);

        // Minis are stored individually - parse them out
        // Skip the "cid" entry
        minis = new Dictionary<string, MinigameStatus>(j.Count - 1);
        foreach (var kvp in j)
        {
            if (kvp.Key == "cid") { continue; }

            var json = kvp.Value as BC_Json.JsonObject;
            minis[kvp.Key] = json.ParseFromJSON<MinigameStatus>();
        }
    }

    /// <summary>
    /// Returns null for an unknown mini-game.
    /// </summary>
    public MinigameStatus GetStatus(string minigame) {
        MinigameStatus s;
        return minis.TryGetValue(minigame, out s) ? s : null;
    }

    public void Unlock(string mini) {
        if (minis.ContainsKey(mini)) {
            MinigameStatus s = minis[mini];
            s.Unlock();
        }
    }

    public bool HasMini(string minigame) {
        return minis.ContainsKey(minigame);
    }

    /// <summary>
    /// Creates a zeroed, unlocked status if missing, so the result is never null.
    /// </summary>
    public MinigameStatus GetOrCreate(string mini) {
        if (!minis.ContainsKey(mini)) {
            CreateMiniStatus(mini);
        }
        return minis[mini];
    }

    public void CreateMiniStatus(string mini) {
        MinigameStatus ms = new MinigameStatus();
        ms.counter = 0;
        ms.started = DateTime.MinValue;
        ms.nextAvailableDate = DateTime.MinValue;

        minis.Add(mini, ms);
    }
}
