/*
 * Holds the outcome of one challenge match: score breakdown, round-by-round results, winner, KO
 * and skip flags, seed and injury flags. It converts to and from a JSON-style dictionary. ToJSON
 * and ParseFromJSON use the same keys, except that injuryFlags is stored under "flags" and
 * match_id is written only when set.
 */
using System;
using BC_Json;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeMatchResults : JsonParsable 
{
    public int matchScore;
    public int matchScoreBase;
    public int numKO;
    public int numRoundsWon;
    public int numAttack;
    public int numDefense;
    public int koBonus;
    public int attackBonus;
    public int defenseBonus;
    public int roundWinScore;
    public int humanIndex;
    public int match_id;
    /// <summary>
    /// Serialized under the key "flags".
    /// </summary>
    public int injuryFlags;

    public List<ChallengeRoundResults> roundResults;
    /// <summary>
    /// Starts at -1 from the constructor, but a parse with no "winner" key yields 0.
    /// </summary>
    public int winner;
    public bool ko;
    public long match_seed;
    public bool skip1;
    public bool skip2;

    public bool useSponsored;

    public ChallengeMatchResults()
    {
        this.roundResults = new List<ChallengeRoundResults>();
        this.matchScore = 0;
        this.matchScoreBase = 0;
        this.numRoundsWon = 0;
        this.numKO = 0;
        this.numAttack = 0;
        this.numDefense = 0;
        this.winner = -1;
        this.ko = false;
        this.match_seed = 0;
        this.roundWinScore = 0;
        this.attackBonus = 0;
        this.defenseBonus = 0;
        this.koBonus = 0;
        this.injuryFlags = 0;
        // -1 means no match id. ToJSON then omits the key, and ParseFromJSON defaults back to -1,
        // so the value survives a round trip.
        this.match_id = -1;
    }

    public Dictionary<string, object> ToJSON()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary["matchScore"] = this.matchScore;
        dictionary["matchScoreBase"] = this.matchScoreBase;
        dictionary["numKO"] = this.numKO;
        dictionary["numRoundsWon"] = this.numRoundsWon;
        dictionary["numAttack"] = this.numAttack;
        dictionary["numDefense"] = this.numDefense;
        dictionary["koBonus"] = this.koBonus;
        dictionary["attackBonus"] = this.attackBonus;
        dictionary["defenseBonus"] = this.defenseBonus;
        dictionary["roundWinScore"] = this.roundWinScore;
        dictionary["humanIndex"] = this.humanIndex;
        dictionary["flags"] = this.injuryFlags;
        if (this.match_id != -1)
        {
            dictionary["match_id"] = this.match_id;
        }

        // Each round is serialized through its own ToJSON, in list order.
        List<object> list = new List<object>(this.roundResults.Count);
        foreach (ChallengeRoundResults current in this.roundResults)
        {
            list.Add(current.ToJSON());
        }
        dictionary["roundResults"] = list;
        // The seed is a long, so the dictionary holds a boxed long rather than an int.
        dictionary["match_seed"] = this.match_seed;
        dictionary["winner"] = this.winner;
        dictionary["ko"] = this.ko;
        dictionary["skip1"] = this.skip1;
        dictionary["skip2"] = this.skip2;
        dictionary["useSponsored"] = this.useSponsored;
        return dictionary;
    }

    public void ParseFromJSON(object data)
    {
        JsonObject jsonObject = data as JsonObject;
        // Input that is not a JsonObject leaves every field unchanged.
        if (jsonObject != null)
        {
            // Each missing key falls back to the given default, 0 for most scores.
            this.matchScore = jsonObject.ParseInt("matchScore", 0);
            this.matchScoreBase = jsonObject.ParseInt("matchScoreBase", 0);
            this.numRoundsWon = jsonObject.ParseInt("numRoundsWon", 0);
            this.numAttack = jsonObject.ParseInt("numAttack", 0);
            this.numDefense = jsonObject.ParseInt("numDefense", 0);
            this.koBonus = jsonObject.ParseInt("koBonus", 0);
            this.attackBonus = jsonObject.ParseInt("attackBonus", 0);
            this.defenseBonus = jsonObject.ParseInt("defenseBonus", 0);
            this.roundWinScore = jsonObject.ParseInt("roundWinScore", 0);
            this.humanIndex = jsonObject.ParseInt("humanIndex", 0);
            this.match_id = jsonObject.ParseInt("match_id", -1);
            this.winner = jsonObject.ParseInt("winner", 0);
            this.ko = jsonObject.ParseBool("ko", false);
            this.skip1 = jsonObject.ParseBool("skip1", false);
            this.skip2 = jsonObject.ParseBool("skip2", false);
            this.useSponsored = jsonObject.ParseBool("useSponsored", false);
            this.injuryFlags = jsonObject.ParseInt("flags", 0);
            // The round list is replaced by a newly parsed list rather than appended to.
            this.roundResults = jsonObject.ParseListFromJSON<ChallengeRoundResults>("roundResults");
        }
    }
}
