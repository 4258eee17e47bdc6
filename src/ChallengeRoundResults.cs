/*
 * Holds one round's scores, KO flags and winner, and converts them to and from a JsonObject using
 * matching keys.
 */
using BC_Json;
using UnityEngine;

public class ChallengeRoundResults : JsonParsable
{
    public int playerScore;
    public int adversaryScore;
    public int winner;
    public bool playerKO;
    public bool adversaryKO;
 
    public ChallengeRoundResults()
    {
    }

    public JsonObject ToJSON()
    {
        JsonObject jsonObject = new JsonObject();
        jsonObject["playerScore"] = this.playerScore;
        jsonObject["adversaryScore"] = this.adversaryScore;
        jsonObject["playerKO"] = this.playerKO;
        jsonObject["adversaryKO"] = this.adversaryKO;
        jsonObject["winner"] = this.winner;
        return jsonObject;
    }

    public void ParseFromJSON(object data)
    {
        JsonObject jsonObject = data as JsonObject;
        // Missing keys default to 0 for numbers and false for KO flags.
        this.playerScore = jsonObject.ParseInt("playerScore", 0);
        this.adversaryScore = jsonObject.ParseInt("adversaryScore", 0);
        this.playerKO = jsonObject.ParseBool("playerKO", false);
        this.adversaryKO = jsonObject.ParseBool("adversaryKO", false);
        this.winner = jsonObject.ParseInt("winner", 0);
    }
}
