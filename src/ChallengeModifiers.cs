/*
 * Loads challenge modifiers from CSV, one ChallengeMod per row keyed by the row's first column. It
 * applies the tier and weight modifiers to a ChallengeDescription together with an energy cap.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeMod : CSVImport
{
    public float energy;
    public float recovery_time;
    public int changeMatchCost;
    public int quickGems;
    public float[] prizesCoins;
    public float[] prizesGems;
    public ChallengeMod()
    {
        this.quickGems = 0;  
        this.energy = 0f;
        this.recovery_time = 0f;
        prizesCoins = new float[5];
        prizesGems = new float[5];
    }

    public void FromCSV(CSVImporter importer)
    {
        this.energy = importer.GetFloat("cost.energy");
        this.recovery_time = importer.GetFloat("recovery_time");
        this.quickGems = importer.GetInt("quick.gems", 0);
        this.changeMatchCost = importer.GetInt("changeMatchCost", 0);
        // The prize columns are read in pairs: fields[0] and fields[1] give prize 0 coins and
        // gems, and so on up to fields[8] and fields[9]. So at least ten prize fields are
        // required.
        List<int> fields = importer.GetFields("prizes");

        int i = 0, f = 0;
        while (i < 5)
        {
            prizesCoins[i] = importer.GetFloat(fields[f]);
            prizesGems[i] = importer.GetFloat(fields[f + 1]);
            i++;
            f += 2;
        }
    }
}

public class ChallengeModifiers
{
    private Dictionary<string, ChallengeMod> mods;
    private int cap;
    public ChallengeModifiers()
    {
        this.mods = new Dictionary<string, ChallengeMod>();
        // Energy cap passed to ApplyModifiers until SetEnergyCap changes it.
        this.cap = 100;
    }

    public void SetEnergyCap(int energyCap)
    {
        this.cap = energyCap;
    }

    public void Clear()
    {
        this.mods.Clear();
    }

    public void FromCSV(CSVImporter importer)
    {
        while (importer.MoveNext())
        {
            ChallengeMod mod = new ChallengeMod();
            mod.FromCSV(importer);
            // Dictionary.Add throws ArgumentException if two rows share the same first column.
            mods.Add(importer.GetString(0), mod);
        }
    }

    public void ApplyMods(ChallengeDescription desc, string weight, string tier)
    {
        // Both keys must exist, or the dictionary indexer throws KeyNotFoundException.
        ChallengeMod weighMod = mods[weight];
        ChallengeMod  tierMod = mods[tier];
        // Modifiers are passed with the tier one first, then the weight one.
        desc.ApplyModifiers(this.cap, new ChallengeMod[] { tierMod, weighMod });
    }
}
