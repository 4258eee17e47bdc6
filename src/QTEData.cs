/*
 * Loads per-level quick-time-event tuning from CSV, with one Params row per level indexed by row
 * position, and grades a response time into a rank and an efficiency. Timing thresholds are read
 * as whole hundredths of a second. Durations and efficiencies are read as integers and scaled by
 * 0.01, so 150 becomes 1.5.
 */
using System.Collections.Generic;
using UnityEngine;

public class QTEData 
{
    public class Params : CSVImport
    {
        public int badTiming;
        public int goodTiming;
        public int perfectTiming;
        public float normalEff;
        public float goodEff;
        public float minDuration;
        public float maxDuration;

        public float RandomDuration()
        {
            return Random.Range(minDuration, maxDuration);
        }

        public void FromCSV(CSVImporter importer)
        {
            badTiming = importer.GetInt("bad", 0);
            goodTiming = importer.GetInt("good", 0);
            perfectTiming = importer.GetInt("perfect", 0);
            minDuration = importer.GetInt("min_duration", 0) * 0.01f;
            maxDuration = importer.GetInt("max_duration", 0) * 0.01f;
            normalEff = importer.GetInt("normal_eff", 0) * 0.01f;
            goodEff = importer.GetInt("good_eff", 0) * 0.01f;
        }

        public QTERank ClassifyResponseTime(float responseTimeSec)
        {
            // Seconds are floored to hundredths before comparison with the CSV thresholds, so
            // 0.237 s becomes 23.
            int responseTimeMs = Mathf.FloorToInt(responseTimeSec * 100);
            
            // Thresholds are checked in ascending order. With perfect 10, good 20 and bad 40: 8
            // gives Perfect, 15 gives Good, 30 gives Normal and 45 gives Bad.
            if(responseTimeMs <= perfectTiming)
                return QTERank.Perfect;
            else
            if(responseTimeMs <= goodTiming)
                return QTERank.Good;
            else
            if(responseTimeMs < badTiming)
                return QTERank.Normal;
            else
            if(responseTimeMs > 0)  // responseTimeMs == 0 indicates the timer was stopped by the player immediately
                return QTERank.Bad;
            
			return QTERank.Null;
        }

        public float ComputeEfficiency(QTERank rank)
        {
            if(rank == QTERank.Bad)
                return 0.0f;
            else
            if(rank == QTERank.Normal)
                return normalEff;
            else
            if(rank == QTERank.Good)
                return goodEff;
            
            // Perfect, and any rank not matched above such as Null, gets full efficiency.
            return 1.0f;
        }
    };

    List<Params> mData;

    public void LoadDescriptor(string data)
    {
        CSVImporter csv = new CSVImporter(data, true, false);
        mData = csv.Parse<Params>();
    }

    public Params GetParams(int level)
    {
        // level is a zero-based row index, and LoadDescriptor must have filled mData before this
        // call.
        return mData[level];
    }


};
