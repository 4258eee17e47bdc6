/// <summary>
/// Holds a challenge id and the time that challenge next becomes available, both read from a JSON
/// object by ParseFromJSON.
/// </summary>
public class ChallengeLock : JsonParsable
{
    public string challenge_id;

    public System.DateTime nextAvailableDate;

    public ChallengeLock()
    {
    }

    public void ParseFromJSON(object data)
    {
        BC_Json.JsonObject jsonObject = data as BC_Json.JsonObject;
        this.challenge_id = jsonObject.ParseString("challenge_id");
        this.nextAvailableDate = jsonObject.ParseTime("next_available");
    }
}
