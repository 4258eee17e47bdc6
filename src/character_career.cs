/// <summary>
/// Tracks a character's career. CharacterCareer pairs the counters in CharacterStats with a
/// BeltList of unlocked belt ids, and both are parsed from one career JSON object. BeltList maps
/// its ids onto the database belt list by position, assuming belts are unlocked in that list's
/// order. So the n-th unlocked belt is entry n-1, and the next belt is the entry after it.
/// </summary>
public class BeltList
{
    private System.Collections.Generic.List<string> unlockedBelts;
    private System.Collections.Generic.List<ChallengeBelt> _belts;

    public BeltList()
    {
        this.unlockedBelts = new System.Collections.Generic.List<string>();
    }

    public int Count
    {
        get
        {
            return this.unlockedBelts.Count;
        }
    }

    public string Get(int index)
    {
        return this.unlockedBelts[index];
    }

    public bool HasBelt(string belt)
    {
        return this.unlockedBelts.Contains(belt);
    }

    public ChallengeBelt LastAchieved()
    {
        if (this.unlockedBelts.Count > 0)
        {
            // Example: three unlocked ids return _belts[2]. _belts is set only by ParseFromJSON,
            // so this needs a parse first.
            return this._belts[this.unlockedBelts.Count - 1];
        }
        return null;
    }

    public ChallengeBelt NextBelt()
    {
        return this.FindNext(this.LastAchieved());
    }

    public void UnlockBelt(string beltToUnlock)
    {
        // Null ids are ignored; a repeated id is added again.
        if (beltToUnlock != null)
        {
            this.unlockedBelts.Add(beltToUnlock);
        }
    }

    public void Reset()
    {
        this.unlockedBelts.Clear();
    }

    /// <summary>
    /// A null list keeps the current ids, but the database belt list is bound either way. Entries
    /// that are not strings become null.
    /// </summary>
    public void ParseFromJSON(System.Collections.Generic.IList<object> jsonData)
    {
        if (jsonData != null)
        {
            this.unlockedBelts = new System.Collections.Generic.List<string>(jsonData.Count);
            foreach (object obj in jsonData)
            {
                this.unlockedBelts.Add(obj as string);
            }
        }
        this._belts = Singleton<GameDatabase>.Instance.Belts;
    }

    /// <summary>
    /// A null belt means none has been earned yet, which gives the first belt. After the last belt,
    /// the result is null.
    /// </summary>
    private ChallengeBelt FindNext(ChallengeBelt belt)
    {
        if (belt == null)
        {
            return this._belts[0];
        }
        int index = this._belts.FindIndex((ChallengeBelt obj) => obj == belt);
        if (++index < this._belts.Count)
        {
            return this._belts[index];
        }
        return null;
    }
}

public class CharacterCareer : JsonParsable
{
    public CharacterStats stats;

    public BeltList belts;

    public CharacterCareer()
    {
        this.stats = new CharacterStats();
        this.belts = new BeltList();
    }

    public void ParseFromJSON(object data)
    {
        BC_Json.JsonObject jsonObject = data as BC_Json.JsonObject;
        this.stats.FromJSON(jsonObject);
        this.belts.ParseFromJSON(jsonObject.GetList("belts"));
    }

    /// <summary>
    /// A winner value of 0 counts as a win and anything else as a loss. The round count is the
    /// number of round results; for example, 3 results with ko set add 3 rounds and one KO.
    /// </summary>
    public void UpdateMatchStats(ChallengeMatchResults result)
    {
        if (result.winner == 0)
        {
            this.stats.MatchWon(result.roundResults.Count, result.ko);
        }
        else
        {
            this.stats.MatchLost(result.roundResults.Count, result.ko);
        }
    }

    public void UpdateEarnings(int coins, int bucks)
    {
        this.stats.UpdateEarnings(coins, bucks);
    }
}
