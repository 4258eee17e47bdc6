/*
 * Loads and indexes training data from CSV text: categories, minigame templates, and trainings
 * stored by id and grouped by weight category. LoadMinigames must run before LoadTrainings,
 * because minigame rows in the training table are cloned from the template with the same weight
 * and id. Queries return null for unknown ids or weights, except GetActivitiesForWeight.
 */
using System.Collections.Generic;

public class TrainingDB
{
    Dictionary<string, TrainingActivity> mActivitiesMap;
    Dictionary<string, List<TrainingActivity>> mWeigthMap;
    /// <summary>
    /// Minigame templates keyed by weight and id; created only by LoadMinigames.
    /// </summary>
    Dictionary<string, TrainingActivity> mMinigames;
    List<TrainingCategory> mTrainingCategories;

    public TrainingDB()
    {
        mActivitiesMap = new Dictionary<string, TrainingActivity>(30);
        mWeigthMap = new Dictionary<string, List<TrainingActivity>>(3);
    }

    public void LoadcCategories(string data)
    {
        var categoryImporter = new CSVImporter(data);
        mTrainingCategories = categoryImporter.Parse<TrainingCategory>();
    }

    public void LoadMinigames(string data)
    {
        var importer = new CSVImporter(data);
        mMinigames = new Dictionary<string, TrainingActivity>(32);
        TrainingActivity activity;
        while (importer.ParseRow<TrainingActivity>(out activity))
        {
            activity.minigame = true;
            activity.ParseMiniParams(importer);
            // Indexer assignment, so a repeated id keeps the later row.
            mMinigames[activity.id] = activity;
        }
    }
    
    public void LoadTrainings(string data)
    {
        // Reloading replaces all trainings; the minigame templates are kept.
        mActivitiesMap.Clear();
        mWeigthMap.Clear();
        
        var importer = new CSVImporter(data);
        TrainingActivity activity = null;
        while (importer.MoveNext())
        {
            var isMinigame = importer.GetBool("minigame");
            if (isMinigame)
            {
                var weight = importer.GetString("weight_category");
                var id = importer.GetString("id");
                var id2 = TrainingActivity.MakeTrainingId(id, weight);
                // Throws KeyNotFoundException when no template with this weight and id was loaded;
                // the clone takes its category and icon from this row.
                activity = mMinigames[id2].Clone();
                activity.category = importer.GetString("category");
                activity.icon = importer.GetString("icon");
            }
            else
            {
                activity = new TrainingActivity();
                activity.FromCSV(importer);
            }
            // Add throws on a repeated id, so every training id must be unique across the table.
            mActivitiesMap.Add(activity.id, activity);

            if (!mWeigthMap.ContainsKey(activity.weight_category))
            {
                mWeigthMap.Add(activity.weight_category, new List<TrainingActivity>(20));
            }
            mWeigthMap[activity.weight_category].Add(activity);
        }
    }

    public TrainingActivity GetActivityById(string id)
    {
        if (mActivitiesMap.ContainsKey(id))
            return mActivitiesMap[id];

        return null;
    }
    
    public List<TrainingCategory> TrainingCategories { get { return mTrainingCategories;  } }

    public List<TrainingActivity> GetActivitiesForWeight(string weight)
    {
        // Throws KeyNotFoundException for a weight with no trainings, unlike Filter.
        return mWeigthMap[weight];
    }

    public List<TrainingActivity> Filter(string weight, string category)
    {
        if (mWeigthMap.ContainsKey(weight))
        {
            List<TrainingActivity> activities = mWeigthMap[weight];
            // Returns a new list holding only the activities whose category matches the requested
            // one.
            return activities.FindAll(obj => obj.category == category);
        }
        return null;
    }
}
