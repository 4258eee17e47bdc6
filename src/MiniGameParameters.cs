/// <summary>
/// Holds one minigame's tuning values as integers plus two strings, filled in by FromCSV from a
/// CSVImporter row whose columns are looked up by name. Every integer column is read with a default
/// of 0, so a column missing from the row leaves that field at 0, the same as its initializer.
/// </summary>
public class MiniGameParameters : CSVImport
{
    public int thr_bad = 0;
    public int thr_normal = 0;
    public int thr_good = 0;
    public int thr_perfect = 0;
    public int perc_normal = 0;
    public int percent_good = 0;
    public int percent_perfect = 0;
    public int min_marker_time = 0;
    public int max_marker_time = 0;
    public int target_speed = 0;
    public int min_spawn_time = 0;
    public int max_spawn_time = 0;
    public int hold_min_time = 0;
    public int hold_max_time = 0;
    public int poorMultiplier = 0;
    public int normalMultiplier = 0;
    public int goodMultiplier = 0;
    public int perfectMultiplier = 0;
    public int limit_counter = 0;
    public int recovery_time = 0;

    public string minigameType;
    public string marker_distance;

    public void FromCSV(CSVImporter importer)
    {
        minigameType = importer.GetString("gametype");
        marker_distance = importer.GetString("marker_distance");
        thr_bad = importer.GetInt("thr_bad", 0);
        thr_normal = importer.GetInt("thr_normal", 0);
        thr_good = importer.GetInt("thr_good", 0);
        thr_perfect = importer.GetInt("thr_perfect", 0);
        perc_normal = importer.GetInt("perc_normal", 0);
        percent_good = importer.GetInt("percent_good", 0);
        percent_perfect = importer.GetInt("percent_perfect", 0);
        min_marker_time = importer.GetInt("min_marker_time", 0);
        max_marker_time = importer.GetInt("max_marker_time", 0);
        // The column read here is slide_time, not a column named after the field, so renaming
        // either side must keep this mapping.
        target_speed = importer.GetInt("slide_time", 0);
        min_spawn_time = importer.GetInt("min_spawn_time", 0);
        max_spawn_time = importer.GetInt("max_spawn_time", 0);
        hold_min_time = importer.GetInt("hold_min_time", 0);
        hold_max_time = importer.GetInt("hold_max_time", 0);
        // The four score multipliers come from columns ending in _multi, so field and column names
        // differ; for example, poor_multi feeds poorMultiplier.
        poorMultiplier = importer.GetInt("poor_multi", 0);
        normalMultiplier = importer.GetInt("normal_multi", 0);
        goodMultiplier = importer.GetInt("good_multi", 0);
        perfectMultiplier = importer.GetInt("perfect_multi", 0);
        limit_counter = importer.GetInt("limit_counter", 0);
        recovery_time = importer.GetInt("recovery_time", 0);
    }
}
