/*
 * Keeps the counters for one minigame run and turns the energy and stat gains into a JSON object
 * string.
 */
using System.Collections.Generic;
using System.Text;

using KeyDataPair = System.Collections.Generic.KeyValuePair<string, int>;

/// <summary>
/// Stores the results of the last gameplay
/// </summary>
public class MiniResults
{
    public int perfectShots = 0;
    public int goodShots = 0;
    public int poorShots = 0;
    public int hits = 0;
    public int misses = 0;
    public int points = 0;
    public int energyRestored = 0;
    public QTERank performance = 0;
    public SortedList<string, int> statsGains;

    public MiniResults(SortedList<string, int> gains)
    {
        perfectShots = 0;
        goodShots = 0;
        poorShots = 0;
        hits = 0;
        misses = 0;
        points = 0;
        energyRestored = 0;
        // Only the keys of gains are copied and every stat starts at 0, so a run begins with no
        // gains whatever values the passed list held.
        statsGains = new SortedList<string, int>(gains.Count);

        foreach (var key in gains.Keys)
        {
            statsGains.Add(key, 0);
        }
    }

	public string GainsToJson() {
		StringBuilder sb = new StringBuilder(1024);
		sb.Append('{');// JSON root start

		//Energy
		sb.AppendFormat("\"{0}\":{1}", "energy", energyRestored);

		//Stats
		foreach(KeyDataPair kvp in statsGains){
			// Energy is always written first, so every stat entry needs a leading comma; stats
			// follow in SortedList key order, e.g. energy 5 with power 2 and speed 0 gives
			// {"energy":5,"power":2,"speed":0}.
			sb.Append(',');
			sb.AppendFormat("\"{0}\":{1}", kvp.Key, kvp.Value);
		}

		sb.Append('}'); // JSON root end

		return sb.ToString();
	}

}
