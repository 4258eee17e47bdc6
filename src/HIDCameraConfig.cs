using System;
using System.Collections.Generic;
using UnityEngine;

public class HIDCameraConfig : ScriptableObject, ISerializationCallbackReceiver
{
    [Serializable]
    public class Params
    {
        public string strategy;
        //镜头视野范围
        public float minHeight;                                                        //最低高度
        public float maxHeight;                                                        //最高高度
        public float minDist;                                                        //最近距离
        public float maxDist;                                                        //最远距离
        public float centerSlider;                                                    //方圆倍率 0：方形， 1：圆形
        public float targetSlider;                                                    //是否固定视角物体
        public float targetHeighOffset;                                                //视角目标点高度偏移
        public float fov;                                                            //视野大小
        /// <summary>
        /// Columns are read by fixed position: column 0 is the strategy key and fov comes from
        /// column 1, before the height and distance ranges, so the CSV order differs from the field
        /// order.
        /// </summary>
        public void FromCSV(SimpleImporter importer)
        {
            strategy = importer.GetString(0);
            fov = importer.GetFloat(1);
            minHeight = importer.GetFloat(2);
            maxHeight = importer.GetFloat(3);
            minDist = importer.GetFloat(4);
            maxDist = importer.GetFloat(5);
            centerSlider = importer.GetFloat(6);
            targetSlider = importer.GetFloat(7);
            targetHeighOffset = importer.GetFloat(8);
        }
    }

    [Serializable]
    public class ShakeParams
    {
        public int threshold;
        public float shakeDuration;                                     //震动时长
        public float shakeStrength;                                     //震动幅度
        public int shakeVibrato;                                         //震动节点

        /// <summary>
        /// Column 0 is not read here. The stored duration is the cell times 0.01 and the strength
        /// is the cell times 0.1, so cells of 50 give a duration of 0.5 and a strength of 5.
        /// </summary>
        public void FromCSV(SimpleImporter r)
        {
            threshold = r.GetInt(1, 0);
            shakeDuration = r.GetFloat(2) * (0.01f);
            shakeStrength = r.GetFloat(3) * (0.1f);
            shakeVibrato = r.GetInt(4, 0);
        }
    }

    [SerializeField]
    List<Params> cameraParams;

    /// <summary>
    /// Maps each strategy string to its indices in cameraParams. Unity does not serialize this
    /// dictionary, so it is rebuilt after deserialization and after Load.
    /// </summary>
    Dictionary<string, List<int>> paramsDict;

    public HIDCameraConfig.ShakeParams weakShake = new HIDCameraConfig.ShakeParams();
    public HIDCameraConfig.ShakeParams normalShake = new HIDCameraConfig.ShakeParams();
    public HIDCameraConfig.ShakeParams strongShake = new HIDCameraConfig.ShakeParams();

    public void OnAfterDeserialize()
    {
        // With no deserialized list there is nothing to index, so paramsDict stays unset.
        if (cameraParams == null)
        {
            return;
        }
        RebuildMap();
    }

    public void OnBeforeSerialize()
    {
    }

    void ResetCameras()
    {
        if (cameraParams != null)
        {
            cameraParams.Clear();
        }
        else
        {
            cameraParams = new List<Params>(20);
        }

        if (paramsDict != null)
        {
            // Existing per-strategy lists are only emptied, but Load ends with RebuildMap, which
            // replaces the whole dictionary.
            foreach (var item in paramsDict)
            {
                item.Value.Clear();
            }
        }
        else
        {
            paramsDict = new Dictionary<string, List<int>>(5);
        }
    }

    public void Load(string data)
    {
        ResetCameras();
        var importer = new SimpleImporter(data);
        // The order of MoveNext calls fixes the expected layout: two rows come before the weak
        // shake row, then the normal and strong shake rows, one more row is skipped, and each
        // remaining row becomes a camera entry.
        importer.MoveNext();
        importer.MoveNext();
        weakShake.FromCSV(importer);
        importer.MoveNext();
        normalShake.FromCSV(importer);
        importer.MoveNext();
        strongShake.FromCSV(importer);
        importer.MoveNext();
        while (importer.MoveNext())
        {
            var p = new Params();
            p.FromCSV(importer);
            cameraParams.Add(p);
        }
        RebuildMap();
    }

  
    /// <summary>
    /// Indices are added in list order, so rows that share a strategy keep their relative order.
    /// For example, strategies A, B, A give A -&gt; [0, 2] and B -&gt; [1].
    /// </summary>
    public void RebuildMap()
    {
        paramsDict = new Dictionary<string, List<int>>(5);
        for (int i = 0; i < cameraParams.Count; i++)
        {

            List<int> value;
            if(!paramsDict.TryGetValue(cameraParams[i].strategy, out value))
            {
                value = new List<int>(5);
                paramsDict[cameraParams[i].strategy] = value;
            }
            value.Add(i);
        }
    }

    /// <summary>
    /// The index is a position in cameraParams, as returned by GetRandomCameraIndex.
    /// </summary>
    public Params GetCamera(int index)
    {
        return cameraParams[index];
    }

    public int GetRandomCameraIndex(string strategy)
    {
        // A strategy that is not in the map throws KeyNotFoundException.
        var list = paramsDict[strategy];
        // The int overload of Random.Range excludes its upper bound, so the result is a valid
        // position in the list and each of its indices can be chosen.
        var rindex = UnityEngine.Random.Range(0, list.Count);
        return list[rindex];
    }
}
