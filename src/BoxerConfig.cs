using UnityEngine;
using System.Collections.Generic;

public class BoxerConfig : ScriptableObject {
    [SerializeField, HideInInspector] private Configuration configuration;
    private Dictionary<string, RaceConfiguration> racesDict;

    private static BoxerConfig instance;
    public BoxerConfig() {}

    public static void CreateInstance() {
        if (instance == null) {
            // Loads the asset named "BoxerConfig" from a Resources folder; without the asset, its
            // JSON form (the text resource of that name) fills a new instance.
            instance = Resources.Load<BoxerConfig>("BoxerConfig");
            if (instance == null) {
                instance = CreateInstance<BoxerConfig>();
                instance.configuration.LoadFromJSON(Resources.Load<TextAsset>("BoxerConfig").text);
                // Runs OnEnable again so that racesDict is built from the races just read from
                // JSON, after the load has filled configuration.
                instance.OnEnable();
            }
        }
    }

    public static BoxerConfig Instance {
        get {
            // The first access loads or builds the shared instance; later accesses return the same
            // object.
            CreateInstance ();
            return instance;
        }
    }

    public void OnEnable() {
        if (configuration == null) {
            configuration = new Configuration();
        }
        else if (configuration.races != null && configuration.races.Length > 0){
            // With a null or empty races array, racesDict is never created. Two races with the
            // same name make Add throw an ArgumentException.
            racesDict = new Dictionary<string, RaceConfiguration>(configuration.races.Length);
            RaceConfiguration[] racesArray = configuration.races;
            foreach(RaceConfiguration race in racesArray){
                racesDict.Add(race.name, race);
            }
        }
    }

    public Configuration config {
        get {
            return configuration;
        }
    }

    public RaceConfiguration GetRaceByName(string name){
        // Lookup uses the dictionary's default case-sensitive string comparison, and an unknown
        // name throws KeyNotFoundException.
        return racesDict[name];
    }
}
