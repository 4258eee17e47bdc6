/*
 * Reads item action definitions from CSV rows into descriptors indexed by id. Each descriptor
 * packs its per-stat flags into a bitmask, one bit per entry of CharacterAttributes.stats in that
 * order.
 */
using System.Collections.Generic;

public class ItemActionDescriptor : CSVImport
{
    public string id;

    public bool restore;
    public bool koRestore;
    public bool boost;
    public bool gain;

    public string fightParam;

    public string[] stats;
    public int statCount;

    public int statMask;

    public int duration;
    public int trigger;
    public int affectedStatsCount;

    public void FromCSV(CSVImporter importer)
    {
        id = importer.GetString("id");
        restore = importer.GetBool("restore");
        koRestore = importer.GetBool("koRestore");
        boost = importer.GetBool("boost");
        gain = importer.GetBool("gain");

        fightParam = importer.GetString("fightParam");
        duration = importer.GetInt("duration", 0);
        trigger = importer.GetInt("trigger", 0);

        stats = CharacterAttributes.stats;

        // Bit i is set when column "stats." plus the i-th stat name is true; for example, stats 0
        // and 2 set give a mask of 5.
        for (int i = 0; i < stats.Length; ++i)
        {
            if (importer.GetBool("stats." + CharacterAttributes.stats[i]))
            {
                statMask |= 1 << i;
            }
        }
    }

    /// <summary>
    /// Tests the bit for a stat index in the same order as CharacterAttributes.stats.
    /// </summary>
    public bool IsStatSet(int statIndex)
    {
        return (statMask & (1 << statIndex)) > 0;
    }
}

public class ItemActions
{
    private Dictionary<string, ItemActionDescriptor> _actions;

    /// <summary>
    /// Requires LoadDescriptor first; an unknown id logs an error and returns null.
    /// </summary>
    public ItemActionDescriptor GetAction(string id)
    {
        ItemActionDescriptor action;
        if (_actions.TryGetValue(id, out action))
            return action;

        DbgUtil.Error("Cannot find action with id " + id);
        return null;
    }

    public void LoadDescriptor(string data)
    {
        // Each load replaces the previous table; a repeated id makes Dictionary.Add throw.
        _actions = new Dictionary<string, ItemActionDescriptor>(16);

        CSVImporter importer = new CSVImporter(data, true, true);
        ItemActionDescriptor item;
        while (importer.ParseRow(out item))
        {
            _actions.Add(item.id, item);
        }
    }
}
