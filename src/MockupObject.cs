using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A string dictionary that Unity can serialize through parallel key and value arrays.
/// </summary>
[Serializable]
public class MockupObject : Dictionary<string, string>, ISerializationCallbackReceiver
{
    [SerializeField]
    private string[] _keys; // Unity will match the structure of the unity serializer. You won't need to name you fields keys and values.

    [SerializeField]
    private string[] _values; // Unity will call out these methods through ISerializationCallbackReceiver interface

    public void OnAfterDeserialize()
    {
        // This is called after Unity deserializes this object.
        Clear();
        if (_keys != null && _values != null)
        {
            for (int i = 0; i < _keys.Length; i++)
            {
                // This relies on _values being at least as long as _keys. A duplicate key throws
                // from Add.
                Add(_keys[i], _values[i]); // Just regular dictionary Add method
            }
        }
    }

    public void OnBeforeSerialize()
    {
        // Unity calls this before serializing so we have to update our values from the current dictionary
        if (_keys == null || _keys.Length != Count)
        {
            _keys = new string[Count];
            _values = new string[Count];
        }

        int i = 0;
        foreach (KeyValuePair<string, string> pair in this)
        {
            _keys[i] = pair.Key;
            _values[i] = pair.Value;
            i++;
        }
    }


    /// <summary>
    /// Returns the mapped value for a request path, or null when no mock is set for it.
    /// </summary>
    public string GetDataForRequest(string path)
    {
        string filename;
        if (TryGetValue(path, out filename))
        {
            return filename;
        }

        return null;
    }
}
