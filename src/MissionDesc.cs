/*
 * Holds one mission definition read from a CSV row: id, kind, icon, three string parameters, step
 * count and a reward that reads its own columns from the same row.
 */
using System;
using UnityEngine;

public class MissionDesc : CSVImport
{
    public enum Kind
    {
        DO_TRAINING,
        BUY_BOXER_CAT,
        SELL_BOXER,
        BUY_ITEM_CAT,
        WIN_BETTING,
        BELT_WON,
        MATCH_CAREER,
        NONE,
    }

    public string id;
    public string param1;
    public string param2;
    public string param3;
    public Kind kind;
    public string icon;
    public int numSteps;

    public GenericReward reward;

    public void FromCSV(CSVImporter importer)
    {
        id = importer.GetString("id");
        string kind_str = importer.GetString("kind");
        try
        {
            // An unknown kind is logged and becomes NONE, so one bad row does not stop the import.
            kind = (Kind)Enum.Parse(typeof(Kind), kind_str);
        }
        catch (Exception)
        {
            DbgUtil.Error("invalid mission kind " + kind_str);
            kind = Kind.NONE;
        }
        icon = importer.TryGetString("icon");
        param1 = importer.GetString("param1");
        param2 = importer.GetString("param2");
        param3 = importer.GetString("param3");

        numSteps = importer.GetInt("steps", 0);
        // A missing or non-positive steps value becomes 1. For example, steps 0 or -2 gives
        // numSteps 1.
        if (numSteps < 1)
        {
            numSteps = 1;
        }

        reward = new GenericReward();
        reward.FromCSV(importer);
    }
}
