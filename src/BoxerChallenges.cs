/*
 * Holds one boxer's challenges in two views kept in step: a dictionary keyed by ChallengeId for
 * lookup and a list in the order the challenges arrived. It also holds the challenge currently
 * running. ChallengeManager fills it from server JSON through ParseFromJSON and AddChallenge, and
 * empties it with Reset.
 */
using System.Collections.Generic;

internal class BoxerChallenges
{
    public Character boxer;
    public Dictionary<string, Challenge> challengeLockup;
    public List<Challenge> orderdedChallenge;
    public Challenge current;

    public BoxerChallenges(Character character)
    {
        boxer = character;
        challengeLockup = new Dictionary<string, Challenge>(10);
        orderdedChallenge = new List<Challenge>(10);
        current = null;
    }

    public void Reset()
    {
        challengeLockup.Clear();
        orderdedChallenge.Clear();
        current = null;
    }

    public void ResetLocks()
    {
        if (challengeLockup != null)
        {
            foreach (var it in orderdedChallenge)
            {
                it.Unlock();
            }
        }
    }

    public void ParseFromJSON(BC_Json.JsonObject dict)
    {
        IList<object> challenges = dict.GetList("challenges");
        foreach (var item in challenges)
        {
            Challenge newChallenge = new Challenge(boxer);
            newChallenge.ParseFromJSON(item);
            challengeLockup[newChallenge.ChallengeId] = newChallenge;
            orderdedChallenge.Add(newChallenge);
        }

        string current_id = dict.ParseString("current", null);
        if (!string.IsNullOrEmpty(current_id))
        {
            // The dictionary indexer throws KeyNotFoundException if the named current id was not
            // among the parsed challenges. A current challenge with no fights is dropped back to
            // null.
            current = challengeLockup[current_id];
            if (!current.HasFights)
            {
                current = null;
            }
        }
    }

    public void AddChallenge(Challenge challenge)
    {
        challengeLockup[challenge.ChallengeId] = challenge;
        // A challenge whose id is already listed is replaced in place, keeping its list position,
        // so the list and dictionary hold one entry per id on this path.
        var index = orderdedChallenge.FindIndex((obj) => { return obj.ChallengeId == challenge.ChallengeId; });
        if (index >= 0)
        {
            orderdedChallenge[index] = challenge;
        }
        else
        {
            orderdedChallenge.Add(challenge);
        }
    }
}
