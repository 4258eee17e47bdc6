/// <summary>
/// Holds all immutable parameters related to a minigame, that are used to instanciate
/// a minigame, and to process its results.
/// </summary>
public class MinigameConfiguration {
    /// <summary>
    /// The boxer to which this minigame applies
    /// </summary>
    public Character boxer;
    /// <summary>
    /// Results of the last execution of this minigame
    /// </summary>
    public MiniResults results;

    //data imported from the game config
    public TrainingActivity gameInfo;

    /// <summary>
    /// Indicates if the last playthrough was skipped
    /// </summary>
    public bool skipped;

    /// <summary>
    /// Results start empty with the same gain keys as the activity, so the activity's gains must
    /// not be null.
    /// </summary>
    public MinigameConfiguration(TrainingActivity minigame, Character currentCharacter) {
        boxer = currentCharacter;
        gameInfo = minigame;
        results = new MiniResults(minigame.gains);
        skipped = false;
    }
}
