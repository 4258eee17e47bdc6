/// <summary>
/// Immutable event value holding a name, a success flag that defaults to false, and an optional
/// error.
/// </summary>
public struct ChallengeEvent
{
    public readonly ChallengeEventName type;
    public readonly bool success;
    public readonly CommandError error;

    public ChallengeEvent(ChallengeEventName type, bool success = false, CommandError error = null)
    {
        this.type = type;
        this.success = success;
        this.error = error;
    }
}
