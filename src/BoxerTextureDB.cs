/*
 * Keeps a name-to-texture table that Unity can serialize, by flattening it into parallel key and
 * value lists and rebuilding it after load. At runtime InitAsync fills the table from four
 * Resources assets loaded one after another. isInitialized turns true only after all four are
 * merged. LoadTexture returns null for a null or unknown name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BoxerTextureDB : SingletonMonobehavior<BoxerTextureDB>, ISerializationCallbackReceiver {

    [SerializeField]
    [HideInInspector]
    private List<Texture2D> _values = new List<Texture2D>();

    [SerializeField]
    [HideInInspector]
    private List<string> _keys = new List<string>();

    Dictionary<string,Texture2D> loadedResources;

    private bool initialized = false;

    /// <summary>
    /// _keys[i] and _values[i] form one pair, and both lists are rebuilt from scratch on each save.
    /// </summary>
    public void OnBeforeSerialize()
    {
        _values.Clear();
        _keys.Clear();
        if(loadedResources != null)
        {
            foreach (KeyValuePair<string, Texture2D> ite in loadedResources)
            {
                _values.Add(ite.Value);
                _keys.Add(ite.Key);
            }
        }
    }

    public void OnAfterDeserialize()
    {
        loadedResources = new Dictionary<string, Texture2D>();
        for (int i = 0; i != _values.Count; i++)
        {
            // Dictionary.Add throws if the lists hold the same key twice.
            loadedResources.Add(_keys[i], _values[i]);
        }
    }

    public Dictionary<string,Texture2D> textureTable
    {
        get{ return loadedResources; }
    }

    public Texture2D LoadTexture(string textureName) {
        if (textureName == null)
            return null;
        if (loadedResources.ContainsKey(textureName))
            return loadedResources[textureName];
        return null; // HUGE WARNING - This must not happen during prodction release. We need to be sure that all the textures are always in the texture database. It's an editor responsibility to keep the textureTable updated.
    }

    public void ClearCache() {
        loadedResources.Clear();
    }

    public void UpdateTextures(List<Texture2D> textures) {
        foreach (Texture2D tex in textures) {
            // Keyed by the texture's own name, so a later texture with the same name replaces the
            // earlier one.
            loadedResources[tex.name] = tex;
        }
    }

    public bool isInitialized
    {
        get{ return initialized; }
    }

    public IEnumerator InitAsync() {
        initialized = false;
        string[] bundles = { "boxer_types", "boxer_gloves", "boxer_shorts", "boxer_shoes" };

        foreach (string s in bundles) {
            var req = Resources.LoadAsync(s, typeof(TextureHolder));
            // Yielding the request suspends the coroutine until that asset has loaded, so the four
            // load in sequence.
            yield return req;
            TextureHolder holder = req.asset as TextureHolder;
            UpdateTextures(holder.textures);
        }

        initialized = true;
    }
}
